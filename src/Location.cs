using System;
using System.Collections.Generic;

/// <summary>
/// A place in a hex that counters occupy: the hex's center at ground level, a building's upper
/// or lower levels (linked by stairwells), and so on. Units move between ADJACENT locations,
/// and a location can be controlled by a side.
/// </summary>
public class Location {
	public static string TYPE_CENTER = "center";

	public int id;
	public Hex hex;
	public string type;
	public int level;
	public Terrain2D terrain;
	public int terrainID;
	public StackingLimit stackingLimit;

	/// <summary>
	/// The side controlling the location, null while nobody does.
	/// </summary>
	public string control;

	/// <summary>
	/// The locations of the same hex that a stairwell reaches one level up and one level down.
	/// </summary>
	public Location stairwellUp;
	public Location stairwellDown;

	/// <summary>
	/// The locations a unit can move to from this one in one step.
	/// </summary>
	public List<Location> adjacentLocations = new List<Location>();

	public Location() {
		stackingLimit = new StackingLimit(this);
	}

	public bool IsADJACENT(Location location) {
		return adjacentLocations.Contains(location);
	}

	public List<Location> GetADJACENTLocations() {
		return adjacentLocations;
	}

	/// <summary>
	/// Up or Down for another level of the same hex, Same for the same level of the same hex,
	/// otherwise the direction of the hexside crossed into the adjacent hex of target.
	/// </summary>
	public LocationDirection GetLocationDirectionTo(Location target) {
		if (target.hex == hex) {
			if (target.level > level) {
				return LocationDirection.Up;
			}
			if (target.level < level) {
				return LocationDirection.Down;
			}
			return LocationDirection.Same;
		}
		for (int i = 0; i < HexCubeCoord.CUBE_DIRECTIONS.Length; i++) {
			HexCubeCoord step = HexCubeCoord.ADD(hex.cubeCoord, HexCubeCoord.CUBE_DIRECTIONS[i]);
			if (step.x == target.hex.cubeCoord.x && step.y == target.hex.cubeCoord.y && step.z == target.hex.cubeCoord.z) {
				return (LocationDirection)i;
			}
		}
		throw new ArgumentException("Location #" + target.id + " is not in a hex adjacent to location #" + id);
	}

	/// <summary>
	/// The units of side whose location is this one.
	/// </summary>
	public List<Unit> GetUnits(string side) {
		List<Unit> units = new List<Unit>();
		foreach (Counter counter in hex.counters) {
			if (counter.Is(typeof(Unit))) {
				Unit unit = (Unit)counter;
				if (unit.owner == side && unit.location == this) {
					units.Add(unit);
				}
			}
		}
		return units;
	}

	/// <summary>
	/// Whether a unit of side stands here: side is the side whose units are looked for (the
	/// enemy of the acting side in Scenario.RemoveCounter, SetupPhase and MopUpRule).
	/// </summary>
	public bool ContainsEnemyUnit(string side) {
		return GetUnits(side).Count > 0;
	}

	/// <summary>
	/// Gives the location to side and records it in the scenario, which saves it.
	/// </summary>
	public void SetControl(string side, bool byDummyUnit) {
		control = side;
		hex.map.ww2t.scenario.SetLocationControl(id, side, byDummyUnit);
	}

	public bool IsControlledBy(string side) {
		return control == side;
	}

	public bool IsOnGroundLevel() {
		return level == 0;
	}

	/// <summary>
	/// The smoke lying in the location, null if there is none.
	/// </summary>
	public SmokeGrenade GetSmokeGrenade() {
		foreach (Counter counter in hex.counters) {
			if (counter.Is(typeof(SmokeGrenade)) && ((SmokeGrenade)counter).location == this) {
				return (SmokeGrenade)counter;
			}
		}
		return null;
	}

	public bool HasResidualFirepower() {
		return GetResidualFirepower() != null;
	}

	/// <summary>
	/// The residual firepower left in the location, null if there is none.
	/// </summary>
	public ResidualFirepower GetResidualFirepower() {
		foreach (Counter counter in hex.counters) {
			if (counter.Is(typeof(ResidualFirepower)) && ((ResidualFirepower)counter).location == this) {
				return (ResidualFirepower)counter;
			}
		}
		return null;
	}

	public bool HasStairwellUp() {
		return stairwellUp != null;
	}

	public Location GetStairwellUpLocation() {
		return stairwellUp;
	}

	public bool HasStairwellDown() {
		return stairwellDown != null;
	}

	public Location GetStairwellDownLocation() {
		return stairwellDown;
	}
}
