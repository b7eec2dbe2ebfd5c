/// <summary>
/// The fact that tells whether a unit gains concealment, tested for the attacker's units at the end
/// of the close combat phase.
/// </summary>
public class ConcealmentLossGain : AbstractFact {
	/// <summary>
	/// An onboard unit in concealment terrain gains concealment when no good order enemy unit within
	/// 16 hexes sees it (the test of CommitSetupRule, with good order as ConcealmentCheck asks).
	/// </summary>
	public bool GainsConcealment(Unit unit) {
		if (!unit.IsOnboard() || !ww2t.terrainChart.IsConcealment(unit.location)) {
			return false;
		}
		foreach (Unit enemyUnit in ww2t.scenario.GetListOfUnitsInLOSOf(unit)) {
			if (enemyUnit.IsInGoodOrder() && enemyUnit.location.hex.DistanceFrom(unit.location.hex) < 17) {
				return false;
			}
		}
		return true;
	}
}
