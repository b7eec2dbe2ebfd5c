using System;
using System.Collections.Generic;

/// <summary>
/// The map of hexes a scenario is played on, loaded from the maps folder
/// (Game.CONFIG[Game.CONFIG_DIR_MAPS]); it finds hexes by column and row or cube coordinate and
/// locations by id, and resolves terrain ids.
/// </summary>
public class Map : AbstractFact {
	public int dimX;
	public int dimY;
	/// <summary>
	/// The hexes in map order.
	/// </summary>
	public List<Hex> hexagons = new List<Hex>();
	public Dictionary<int, Terrain2D> terrainByID = new Dictionary<int, Terrain2D>();

	public static Map LoadMap(string filename, ViewManager vM) {
		throw new NotImplementedException();
	}

	public List<Hex> GetHexagons() {
		return hexagons;
	}

	/// <summary>
	/// The hex at column x, row y, null if the map has none there.
	/// </summary>
	public Hex GetHex(int x, int y) {
		foreach (Hex hex in hexagons) {
			if (hex.x == x && hex.y == y) {
				return hex;
			}
		}
		return null;
	}

	/// <summary>
	/// The hex at column x, row y given as the text of a command, null if they are no numbers or
	/// the map has no hex there.
	/// </summary>
	public Hex GetHex(string x, string y) {
		int column;
		int row;
		if (int.TryParse(x, out column) && int.TryParse(y, out row)) {
			return GetHex(column, row);
		}
		return null;
	}

	/// <summary>
	/// The hex at the cube coordinate, null if it lies off the map.
	/// </summary>
	public Hex GetHexByCubeCoord(HexCubeCoord cubeCoord) {
		foreach (Hex hex in hexagons) {
			if (hex.cubeCoord.x == cubeCoord.x && hex.cubeCoord.y == cubeCoord.y && hex.cubeCoord.z == cubeCoord.z) {
				return hex;
			}
		}
		return null;
	}

	public Location GetLocationByID(int id) {
		foreach (Hex hex in hexagons) {
			foreach (Location location in hex.locations) {
				if (location.id == id) {
					return location;
				}
			}
		}
		return null;
	}
}
