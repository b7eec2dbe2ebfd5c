using System;

/// <summary>
/// A terrain of the map, one of the terrain chart's rows (name): the kinds open ground, road,
/// woods, orchard and offboard are one object each per map, every building is one of its own. A
/// location stands in one (Location.terrain) and hexsides carry the id of one
/// (HexSide.terrainID), which Map.terrainByID resolves.
/// </summary>
public class Terrain2D {
	public const int ID_OPEN_GROUND = 0;
	/// <summary>
	/// The id of the road terrain: a hexside or location whose terrain resolves to it was crossed
	/// along a road.
	/// </summary>
	public const int ID_ROAD = 1;
	public const int ID_WOODS = 2;
	public const int ID_OFFBOARD = 3;
	public const int ID_ORCHARD = 4;

	public int id;
	/// <summary>
	/// The terrain chart row: "open", "road", "woods", "orchard", "offboard", "woodenbuilding" ...
	/// </summary>
	public string name;

	public bool Is(Type type) {
		return type.IsInstanceOfType(this);
	}
}
