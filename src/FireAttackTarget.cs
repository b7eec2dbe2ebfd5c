using System.Collections.Generic;

/// <summary>
/// The target of a fire attack: the attacked Locations with what the attack did to each, and the
/// attacked units left after it.
/// </summary>
public class FireAttackTarget {
	public Dictionary<Location, FireAttackTargetLocation> fireAttackTargetLocations;
	public List<Unit> resultingUnits;

	public FireAttackTarget() {
		fireAttackTargetLocations = new Dictionary<Location, FireAttackTargetLocation>();
		resultingUnits = new List<Unit>();
	}
}
