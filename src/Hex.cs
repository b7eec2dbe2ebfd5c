using System.Collections.Generic;

/// <summary>
/// A hex of the map at column x, row y: its terrain pieces (the base terrain, a road drawn with a
/// template and a clockwise rotation in degrees, a building), its locations (a center at ground
/// level among them, one more for each upper level of its building), its six hexsides and
/// vertices, and the counters standing on it.
/// </summary>
public class Hex {
	public Map map;
	public int x;
	public int y;
	public HexCubeCoord cubeCoord;
	/// <summary>
	/// The base terrain: open ground, woods, orchard or offboard.
	/// </summary>
	public Terrain2D terrain;
	/// <summary>
	/// The road's art template, null without a road. A road runs straight through the hex: through
	/// the N and S hexsides, turned clockwise by roadRotation.
	/// </summary>
	public string roadTemplate;
	public int roadRotation;
	public Building building;
	public List<Location> locations = new List<Location>();
	public List<HexSide> hexSides = new List<HexSide>();
	public List<HexVertex> hexVertices = new List<HexVertex>();
	public List<Counter> counters = new List<Counter>();
	/// <summary>
	/// Marks the hex as a target of a sniper placement or a rout.
	/// </summary>
	public bool isTarget;

	public void AddCounter(Counter counter) {
		counters.Add(counter);
	}

	public void RemoveCounter(Counter counter) {
		counters.Remove(counter);
	}

	/// <summary>
	/// The center location at ground level.
	/// </summary>
	public Location GetLocation() {
		foreach (Location location in locations) {
			if (location.type == Location.TYPE_CENTER && location.IsOnGroundLevel()) {
				return location;
			}
		}
		return null;
	}

	/// <summary>
	/// The location of the given type, null if the hex has none.
	/// </summary>
	public Location GetLocation(string type) {
		foreach (Location location in locations) {
			if (location.type == type) {
				return location;
			}
		}
		return null;
	}

	/// <summary>
	/// The terrain of the center location.
	/// </summary>
	public Terrain2D GetTerrain() {
		return GetLocation().terrain;
	}

	public bool IsOffboard() {
		return GetTerrain().Is(typeof(Offboard));
	}

	public bool IsRoad() {
		return GetTerrain().Is(typeof(Road));
	}

	/// <summary>
	/// The hex across the hexside of that Direction value, null at the map's edge.
	/// </summary>
	public Hex GetAdjacentHex(int direction) {
		return map.GetHexByCubeCoord(HexCubeCoord.ADD(cubeCoord, HexCubeCoord.CUBE_DIRECTIONS[direction]));
	}

	public bool HasRoadThrough(int direction) {
		return roadTemplate != null && (direction + 6 - roadRotation / 60 % 6) % 3 == 0;
	}

	public bool IsAdjacent(Hex hex) {
		return DistanceFrom(hex) == 1;
	}

	public int DistanceFrom(Hex hex) {
		return HexCubeCoord.DISTANCE(cubeCoord, hex.cubeCoord);
	}

	public HexSide GetHexSideByDirection(Direction direction) {
		foreach (HexSide hexSide in hexSides) {
			if (hexSide.direction == direction) {
				return hexSide;
			}
		}
		return null;
	}

	public List<PlayerCounter> GetPlayerCounters() {
		List<PlayerCounter> playerCounters = new List<PlayerCounter>();
		foreach (Counter counter in counters) {
			if (counter.Is(typeof(PlayerCounter))) {
				playerCounters.Add((PlayerCounter)counter);
			}
		}
		return playerCounters;
	}

	/// <summary>
	/// The player counters of side in the location with that id.
	/// </summary>
	public List<PlayerCounter> GetPlayerCounters(int locationID, string side) {
		List<PlayerCounter> playerCounters = new List<PlayerCounter>();
		foreach (PlayerCounter playerCounter in GetPlayerCounters()) {
			if (playerCounter.locationID == locationID && playerCounter.owner == side) {
				playerCounters.Add(playerCounter);
			}
		}
		return playerCounters;
	}

	public List<Unit> GetUnits(string side) {
		List<Unit> units = new List<Unit>();
		foreach (Counter counter in counters) {
			if (counter.Is(typeof(Unit)) && ((Unit)counter).owner == side) {
				units.Add((Unit)counter);
			}
		}
		return units;
	}

	/// <summary>
	/// The units and the sniper of side on this hex.
	/// </summary>
	public List<PlayerCounter> GetUnitsOrSnipers(string side) {
		List<PlayerCounter> playerCounters = new List<PlayerCounter>();
		foreach (Counter counter in counters) {
			if ((counter.Is(typeof(Unit)) || counter.Is(typeof(Sniper))) && ((PlayerCounter)counter).owner == side) {
				playerCounters.Add((PlayerCounter)counter);
			}
		}
		return playerCounters;
	}

	/// <summary>
	/// The units of side in the given location of this hex.
	/// </summary>
	public List<PlayerCounter> GetUnitsAsPlayerCounters(string side, Location location) {
		return new List<PlayerCounter>(location.GetUnits(side));
	}

	/// <summary>
	/// Gives every location of the hex to side.
	/// </summary>
	public void SetControl(string side) {
		foreach (Location location in locations) {
			location.SetControl(side, false);
		}
	}

	/// <summary>
	/// Whether the terrain of the ground level is open ground on the terrain chart.
	/// </summary>
	public bool IsOpenGroundForMovement() {
		return map.ww2t.terrainChart.IsOpenGround(GetTerrain());
	}

	/// <summary>
	/// Whether one of the hexsides borders an open ground hex.
	/// </summary>
	public bool HasOpenGroundHexSide() {
		for (int direction = 0; direction < 6; direction++) {
			Hex hex = GetAdjacentHex(direction);
			if (hex != null && hex.IsOpenGroundForMovement()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The map view draws the target marker from isTarget in every frame, so there is nothing to
	/// push to it.
	/// </summary>
	public void RefreshTarget() {
	}

	public void RefreshRoutTarget() {
	}
}
