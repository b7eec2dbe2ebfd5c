/// <summary>
/// What a fire attack did to one attacked Location.
/// </summary>
public class FireAttackTargetLocation {
	/// <summary>
	/// The highest infantry fire table firepower column used against the Location, which is left
	/// there as residual firepower.
	/// </summary>
	public int GetHighestIFTFPResult() {
		throw new System.NotImplementedException();
	}
}
