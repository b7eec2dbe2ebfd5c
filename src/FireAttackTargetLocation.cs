using System.Collections.Generic;

/// <summary>
/// What a fire attack does to one attacked Location: the units attacked, the firepower and the
/// infantry fire table column used, the modifiers, the final DR and result, and what the result
/// did to each unit.
/// </summary>
public class FireAttackTargetLocation {
	public Location location;
	public List<Unit> units;
	public float firepower;
	public int column;
	public int tem;
	public int hindrance;
	public DRM drm;
	public int finalDR;
	public string result;
	public List<string> effects = new List<string>();

	public FireAttackTargetLocation(Location location_, List<Unit> units_) {
		location = location_;
		units = units_;
	}

	/// <summary>
	/// The highest infantry fire table firepower column used against the Location, which is left
	/// there as residual firepower.
	/// </summary>
	public int GetHighestIFTFPResult() {
		return column;
	}
}
