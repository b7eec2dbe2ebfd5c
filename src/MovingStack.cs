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
	/// Called after loading from XML. StackingLimit counts the units standing in a location when
	/// asked, so a loaded stack has no stacking state to rebuild.
	/// </summary>
	public void Refresh() {
	}

	/// <summary>
	/// Keeps in the stack only the given units, the ones left after an attack or a move; units
	/// that left play (moved offboard, eliminated, replaced by a reduced unit) drop out.
	/// </summary>
	public void SyncUnits(List<Unit> units_) {
		units = units_.FindAll(u => !u.isRemoved);
		unitIDs = units.ConvertAll(u => u.id);
	}

	/// <summary>
	/// Records one step of the stack: the location it is in after the step and the MF it spent.
	/// The defender may fire at the stack again after each step.
	/// </summary>
	private void Step(Location location, float mfCost, int bypassedHexSide = NO_BYPASS, int bypassDirection = NO_BYPASS) {
		locations.Add(location);
		locationIDs.Add(location.id);
		mfSpent.Add(mfCost);
		bypassedHexSides.Add(bypassedHexSide);
		bypassDirections.Add(bypassDirection);
		firedUponByIDs.Clear();
	}

	public void Move(Location location, float mfCost) {
		Step(location, mfCost);
	}

	public void AssaultMove(Location location, float mfCost) {
		Step(location, mfCost);
	}

	/// <summary>
	/// A bypass into the hex of location along its hexside in the direction hexSide, towards the
	/// hex in bypassDirection (BypassRule.GetEnterableHexesFromBypass).
	/// </summary>
	public void Bypass(Location location, int hexSide, int bypassDirection, float mfCost) {
		Step(location, mfCost, hexSide, bypassDirection);
	}

	/// <summary>
	/// The first step of a dash, into the road location; the next step must enter the dash target.
	/// </summary>
	public void Dash(Location originLocation, Location roadLocation, Location dashTargetLocation, float mfCost) {
		dashLocations = new List<int> { originLocation.id, roadLocation.id, dashTargetLocation.id };
		Step(roadLocation, mfCost);
	}

	public void Advance(Location location, float mfCost) {
		Step(location, mfCost);
	}

	public void Rout(Location location, float mfCost) {
		Step(location, mfCost);
	}

	public void LowCrawl(Location location, float mfCost) {
		Step(location, mfCost);
	}

	/// <summary>
	/// Smoke placing spends MF in the stack's own location; a dash is still allowed afterwards
	/// to units that spent no more than that.
	/// </summary>
	public void PlaceSmoke(Location location, float mfCost) {
		Step(location, mfCost);
		foreach (Unit unit in units) {
			smokePlacedMF = System.Math.Max(smokePlacedMF, unit.mfSpent);
		}
	}

	public void PlaceDC(Location location, Location dcLocation, float mfCost) {
		Step(location, mfCost);
	}

	public void RecoverSW(Location location, float mfCost) {
		Step(location, mfCost);
	}

	public void Search(Location location, float mfCost) {
		Step(location, mfCost);
	}
}
