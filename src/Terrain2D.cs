using System;

/// <summary>
/// A piece of terrain on the map, such as a building or a road; a location stands in one
/// (Location.terrain) and hexsides carry the id of one (HexSide.terrainID), which
/// Map.terrainByID resolves.
/// </summary>
public class Terrain2D {
	/// <summary>
	/// The id of the road terrain: a hexside or location whose terrain resolves to it was crossed
	/// along a road.
	/// </summary>
	public const int ID_ROAD = 1;

	public int id;

	public bool Is(Type type) {
		return type.IsInstanceOfType(this);
	}
}
