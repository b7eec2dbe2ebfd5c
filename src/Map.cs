using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// The map of hexes a scenario is played on, a file of the maps folder
/// (Game.CONFIG[Game.CONFIG_DIR_MAPS]): an XML list of the hexes with their terrain pieces. Hexes
/// are in columns x and rows y; odd columns lie half a hex lower, and north is row 0's side. From
/// the pieces the map derives the locations, stairwells, adjacency and the terrain of hexsides.
/// Location ids are level × dimX × dimY + the hex's index (y × dimX + x), so they stay the same
/// across save and load.
/// </summary>
public class Map : AbstractFact {
	/// <summary>
	/// The file name in the maps folder.
	/// </summary>
	public string name;
	public int dimX;
	public int dimY;
	/// <summary>
	/// The hexes in map order: row by row.
	/// </summary>
	public List<Hex> hexagons = new List<Hex>();
	public Dictionary<int, Terrain2D> terrainByID = new Dictionary<int, Terrain2D>();

	/// <summary>
	/// A map of open ground hexes.
	/// </summary>
	public Map(int dimX_, int dimY_) {
		dimX = dimX_;
		dimY = dimY_;
		AddTerrain(new Terrain2D(), Terrain2D.ID_OPEN_GROUND, "open");
		AddTerrain(new Road(), Terrain2D.ID_ROAD, "road");
		AddTerrain(new Wood(), Terrain2D.ID_WOODS, "woods");
		AddTerrain(new Offboard(), Terrain2D.ID_OFFBOARD, "offboard");
		AddTerrain(new Terrain2D(), Terrain2D.ID_ORCHARD, "orchard");
		for (int y = 0; y < dimY; y++) {
			for (int x = 0; x < dimX; x++) {
				// odd-q offset to cube coordinates: cube.z is the row counted along the column
				int z = y - (x - (x & 1)) / 2;
				Hex hex = new Hex { map = this, x = x, y = y, cubeCoord = new HexCubeCoord(x, -x - z, z), terrain = terrainByID[Terrain2D.ID_OPEN_GROUND] };
				for (int direction = 0; direction < 6; direction++) {
					hex.hexSides.Add(new HexSide { hex = hex, direction = (Direction)direction });
					hex.hexVertices.Add(new HexVertex { hex = hex, direction = (Direction)direction });
				}
				hexagons.Add(hex);
			}
		}
		Refresh();
	}

	/// <summary>
	/// The terrain of that name; null when the map has none.
	/// </summary>
	public Terrain2D GetTerrain(string name_) {
		foreach (Terrain2D terrain in terrainByID.Values) {
			if (terrain.name == name_) {
				return terrain;
			}
		}
		return null;
	}

	private void AddTerrain(Terrain2D terrain, int id, string name_) {
		terrain.id = id;
		terrain.name = name_;
		terrainByID.Add(id, terrain);
	}

	public override void IsInitialized() {
		vM.Display("ShowMap", this);
	}

	public override void Remove() {
		vM.Display("HideMap", null);
	}

	/// <summary>
	/// Reads the map from the maps folder; logs why and gives null when it cannot.
	/// </summary>
	public static Map LoadMap(string filename, ViewManager vM) {
		try {
			XElement root = XElement.Load(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MAPS], filename));
			Map map = new Map((int)root.Attribute("dimX"), (int)root.Attribute("dimY"));
			map.name = filename;
			foreach (XElement e in root.Elements("hex")) {
				Hex hex = map.GetHex((int)e.Attribute("x"), (int)e.Attribute("y"));
				hex.terrain = map.GetTerrain((string)e.Attribute("terrain")) ?? hex.terrain;
				XElement road = e.Element("road");
				if (road != null) {
					hex.roadTemplate = (string)road.Attribute("template");
					hex.roadRotation = (int)road.Attribute("rotation");
				}
				XElement building = e.Element("building");
				if (building != null) {
					hex.building = new Building { name = (string)building.Attribute("name"), template = (string)building.Attribute("template"),
						scale = (float)building.Attribute("scale"), rotation = (int)building.Attribute("rotation"),
						levels = (int)building.Attribute("levels"), stairwell = (bool)building.Attribute("stairwell") };
				}
			}
			map.Refresh();
			vM.Log("Map " + filename + " loaded");
			return map;
		}
		catch (Exception e) {
			Game.DefNull(e);
			vM.Log("Could not load map " + filename + ": " + e.Message, Game.LOG_TYPE_ERROR);
			return null;
		}
	}

	/// <summary>
	/// Writes the map to its file in the maps folder.
	/// </summary>
	public void Save() {
		XElement root = new XElement("map", new XAttribute("dimX", dimX), new XAttribute("dimY", dimY));
		foreach (Hex hex in hexagons) {
			XElement e = new XElement("hex", new XAttribute("x", hex.x), new XAttribute("y", hex.y), new XAttribute("terrain", hex.terrain.name));
			if (hex.roadTemplate != null) {
				e.Add(new XElement("road", new XAttribute("template", hex.roadTemplate), new XAttribute("rotation", hex.roadRotation)));
			}
			if (hex.building != null) {
				e.Add(new XElement("building", new XAttribute("name", hex.building.name), new XAttribute("template", hex.building.template),
					new XAttribute("scale", hex.building.scale), new XAttribute("rotation", hex.building.rotation),
					new XAttribute("levels", hex.building.levels), new XAttribute("stairwell", hex.building.stairwell)));
			}
			root.Add(e);
		}
		File.WriteAllText(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MAPS], name), root + "\n");
	}

	/// <summary>
	/// Derives from the hexes' terrain pieces their locations (keeping those that stay), the
	/// locations' terrain and stairwells, the buildings' ids and locations, the hexsides' terrain
	/// and the adjacency of all locations: the ground levels of adjacent hexes, and the levels a
	/// stairwell joins.
	/// </summary>
	public void Refresh() {
		foreach (int id in new List<int>(terrainByID.Keys)) {
			if (id >= Building.FIRST_ID) {
				terrainByID.Remove(id);
			}
		}
		foreach (Hex hex in hexagons) {
			int index = hex.y * dimX + hex.x;
			int levels = hex.building != null ? hex.building.levels : 1;
			if (hex.locations.Count > levels) {
				hex.locations.RemoveRange(levels, hex.locations.Count - levels);
			}
			while (hex.locations.Count < levels) {
				hex.locations.Add(new Location { hex = hex, type = Location.TYPE_CENTER, level = hex.locations.Count });
			}
			if (hex.building != null) {
				hex.building.id = Building.FIRST_ID + index;
				hex.building.locations = new List<Location>(hex.locations);
				terrainByID.Add(hex.building.id, hex.building);
			}
			foreach (Location location in hex.locations) {
				location.id = location.level * dimX * dimY + index;
				location.terrain = hex.building != null ? hex.building : hex.roadTemplate != null ? terrainByID[Terrain2D.ID_ROAD] : hex.terrain;
				location.terrainID = location.terrain.id;
				bool stairwell = hex.building != null && hex.building.stairwell;
				location.stairwellUp = stairwell && location.level + 1 < levels ? hex.locations[location.level + 1] : null;
				location.stairwellDown = stairwell && location.level > 0 ? hex.locations[location.level - 1] : null;
			}
			foreach (HexSide hexSide in hex.hexSides) {
				hexSide.terrainID = hex.HasRoadThrough((int)hexSide.direction) ? Terrain2D.ID_ROAD : Terrain2D.ID_OPEN_GROUND;
			}
		}
		foreach (Hex hex in hexagons) {
			foreach (Location location in hex.locations) {
				location.adjacentLocations.Clear();
				if (location.HasStairwellUp()) {
					location.adjacentLocations.Add(location.stairwellUp);
				}
				if (location.HasStairwellDown()) {
					location.adjacentLocations.Add(location.stairwellDown);
				}
			}
			for (int direction = 0; direction < 6; direction++) {
				Hex adjacent = hex.GetAdjacentHex(direction);
				if (adjacent != null) {
					hex.GetLocation().adjacentLocations.Add(adjacent.GetLocation());
				}
			}
		}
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
