using System.Collections.Generic;

/// <summary>
/// A building of one hex: its kind (the terrain chart row, e.g. "woodenbuilding"), the art
/// template it is drawn with at a scale and a clockwise rotation in degrees, and its levels, one
/// location each; with a stairwell its levels are joined. Controlled and mopped up as a whole.
/// </summary>
public class Building : Terrain2D {
	/// <summary>
	/// Buildings have the ids FIRST_ID + the index of their hex, so ids stay the same when the
	/// map is saved and loaded.
	/// </summary>
	public const int FIRST_ID = 100;

	public string template;
	public float scale;
	public int rotation;
	public int levels = 1;
	public bool stairwell;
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
