using System.Collections.Generic;

/// <summary>
/// A building: one terrain spread over the locations of its hexes and levels, controlled and
/// mopped up as a whole.
/// </summary>
public class Building : Terrain2D {
	public List<Location> locations = new List<Location>();

	/// <summary>
	/// Gives every location of the building to side.
	/// </summary>
	public void SetControl(string side) {
		foreach (Location location in locations) {
			location.SetControl(side, false);
		}
	}

	/// <summary>
	/// Whether a unit of side stands in any location of the building.
	/// </summary>
	public bool ContainsEnemyUnit(string side) {
		foreach (Location location in locations) {
			if (location.ContainsEnemyUnit(side)) {
				return true;
			}
		}
		return false;
	}
}
