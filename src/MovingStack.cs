using System.Collections.Generic;

/// <summary>
/// Units moving together (in the movement, rout or advance phase) and the path they took, kept in
/// Scenario.movingStacks. locationIDs holds the location the stack started from, then one entry
/// per step (each MF expenditure, also one that stays in the location, such as placing smoke).
/// mfSpent, bypassedHexSides and bypassDirections get one entry per step too; a step that is not a
/// bypass has NO_BYPASS in both bypass lists. dashLocations holds the origin, road and target
/// location ids of the last dash. firedUponByIDs holds one id per defensive first fire shot at the
/// stack since its last step.
/// </summary>
public class MovingStack : AbstractFact {
	private const int NO_BYPASS = -1;

	public List<int> unitIDs;
	public List<int> locationIDs;
	public List<int> dashLocations;
	public List<int> bypassDirections;
	public List<int> bypassedHexSides;
	public List<float> mfSpent;
	/// <summary>
	/// The MF its units had spent when the stack placed smoke.
	/// </summary>
	public float smokePlacedMF;
	public bool hasMoveEnded;
	public List<int> firedUponByIDs;

	private List<Unit> units;
	private List<Location> locations;

	public MovingStack() {
	}

	public MovingStack(Location origin) {
		units = new List<Unit>();
		unitIDs = new List<int>();
		locations = new List<Location>();
		locations.Add(origin);
		locationIDs = new List<int>();
		locationIDs.Add(origin.id);
		dashLocations = new List<int>();
		bypassDirections = new List<int>();
		bypassedHexSides = new List<int>();
		mfSpent = new List<float>();
		firedUponByIDs = new List<int>();
	}

	/// <summary>
	/// A stack loaded from XML finds its units and locations again from their ids.
	/// </summary>
	public override void IsInitialized() {
		base.IsInitialized();
		if (units == null) {
			units = new List<Unit>();
			foreach (int id in unitIDs) {
				units.Add((Unit)ww2t.GetCounterByID(id));
			}
			locations = new List<Location>();
			foreach (int id in locationIDs) {
				locations.Add(ww2t.map.GetLocationByID(id));
			}
		}
	}

	public void AddUnit(Unit unit) {
		units.Add(unit);
		unitIDs.Add(unit.id);
	}

	public void RemoveUnit(Unit unit) {
		units.Remove(unit);
		unitIDs.Remove(unit.id);
	}

	public List<Unit> GetUnits() {
		return units;
	}

	public void Clear() {
		units.Clear();
		unitIDs.Clear();
	}

	/// <summary>
	/// Once another stack starts moving, this stack and its units may not move again this phase.
	/// </summary>
	public void EndMove() {
		hasMoveEnded = true;
		foreach (Unit unit in units) {
			unit.EndMove();
			unit.Refresh();
		}
	}

	public Location GetLastLocation() {
		return locations[locations.Count - 1];
	}

	public bool IsOffboard() {
		return GetLastLocation().hex.IsOffboard();
	}

	public bool IsDummyStack() {
		foreach (Unit unit in units) {
			if (!unit.Is(typeof(Dummy))) {
				return false;
			}
		}
		return units.Count > 0;
	}

	public bool ContainsMoveableUnits() {
		foreach (Unit unit in units) {
			if (!unit.isPinned && !unit.isBroken && !unit.isKIA && !unit.isRemoved && !unit.hasMoveEnded) {
				return true;
			}
		}
		return false;
	}

	public float GetLastMFSpent() {
		return mfSpent[mfSpent.Count - 1];
	}

	public bool HasBypassedDuringLastMove() {
		return bypassedHexSides.Count > 0 && bypassedHexSides[bypassedHexSides.Count - 1] != NO_BYPASS;
	}

	public int GetDirectionOfLastBypassedHexSide() {
		return bypassedHexSides[bypassedHexSides.Count - 1];
	}

	public int GetDirectionOfLastBypass() {
		return bypassDirections[bypassDirections.Count - 1];
	}

	/// <summary>
	/// True while the stack stands in the road location of its dash, with the dash target still to
	/// enter.
	/// </summary>
	public bool HasDashedDuringLastMove() {
		return dashLocations.Count == 3 && GetLastLocation().id == dashLocations[1];
	}

	public void FiredUponBy(PlayerCounter playerCounter) {
		firedUponByIDs.Add(playerCounter.id);
	}

	public int GetShotsFiredByDefender(PlayerCounter playerCounter) {
		int shots = 0;
		foreach (int id in firedUponByIDs) {
			if (id == playerCounter.id) {
				shots++;
			}
		}
		return shots;
	}

	/// <summary>
	/// Checks the stack for stacking violations (needed after loading from XML).
	/// </summary>
	public void Refresh() {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Keeps in the stack only the given units, the ones left after an attack or a move.
	/// </summary>
	public void SyncUnits(List<Unit> units_) {
		throw new System.NotImplementedException();
	}

	public void Move(Location location, float mfCost) {
		throw new System.NotImplementedException();
	}

	public void AssaultMove(Location location, float mfCost) {
		throw new System.NotImplementedException();
	}

	public void Dash(Location originLocation, Location roadLocation, Location dashTargetLocation, float mfCost) {
		throw new System.NotImplementedException();
	}

	public void Advance(Location location, float mfCost) {
		throw new System.NotImplementedException();
	}

	public void Rout(Location location, float mfCost) {
		throw new System.NotImplementedException();
	}

	public void LowCrawl(Location location, float mfCost) {
		throw new System.NotImplementedException();
	}

	public void PlaceSmoke(Location location, float mfCost) {
		throw new System.NotImplementedException();
	}

	public void PlaceDC(Location location, Location dcLocation, float mfCost) {
		throw new System.NotImplementedException();
	}

	public void RecoverSW(Location location, float mfCost) {
		throw new System.NotImplementedException();
	}

	public void Search(Location location, float mfCost) {
		throw new System.NotImplementedException();
	}
}
