/// <summary>
/// The fact that tells whether a unit gains concealment, tested for the attacker's units at the end
/// of the close combat phase.
/// </summary>
public class ConcealmentLossGain : AbstractFact {
	public bool GainsConcealment(Unit unit) {
		throw new System.NotImplementedException();
	}
}
