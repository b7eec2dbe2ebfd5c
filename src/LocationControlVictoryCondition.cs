using System.Collections.Generic;

/// <summary>
/// The scenario attacker wins when it controls every objective location (the locations of a
/// building, say) at the end.
/// </summary>
public class LocationControlVictoryCondition : AVictoryConditionBool {
	/// <summary>
	/// The ids of the objective locations.
	/// </summary>
	public List<int> locationIDs = new List<int>();

	public override bool Test(WW2T ww2t) {
		return locationIDs.TrueForAll(id => ww2t.map.GetLocationByID(id).IsControlledBy(Scenario.SCENARIO_ATTACKER));
	}
}
