using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The close combat in one location, kept in Scenario.closeCombatAttacks: the attacker's and the
/// defender's units there, how each side groups both sides' units into rows (the attacker's view
/// and the defender's view), which SMC fights with which MMC, ambush, and the submission and
/// resolution state.
/// </summary>
public class CloseCombatAttack : AbstractFact {
	public int locationID;
	[XmlIgnore]
	public Location location;
	public List<int> attackerUnitIDs;
	public List<int> defenderUnitIDs;
	[XmlIgnore]
	public List<Unit> attackerUnits;
	[XmlIgnore]
	public List<Unit> defenderUnits;

	public bool isResolved;
	public bool isSubmittedByAttacker;
	public bool isSubmittedByDefender;
	public bool attackerSMCLocked;
	public bool defenderSMCLocked;
	public bool qualifiesForAmbush;
	/// <summary>
	/// The side that won the ambush roll, empty when nobody did.
	/// </summary>
	public string sideWithAmbushStatus;

	/// <summary>
	/// The groups of one side's units as the attacker or as the defender arranges them.
	/// </summary>
	[XmlIgnore]
	public List<CloseCombatGroup> attackerGroupsOfAttacker;
	[XmlIgnore]
	public List<CloseCombatGroup> defenderGroupsOfAttacker;
	[XmlIgnore]
	public List<CloseCombatGroup> attackerGroupsOfDefender;
	[XmlIgnore]
	public List<CloseCombatGroup> defenderGroupsOfDefender;
	/// <summary>
	/// Unit id to row index, in the attacker's and in the defender's arrangement.
	/// </summary>
	[XmlIgnore]
	public Dictionary<int, int> attackerUnitsToRows;
	[XmlIgnore]
	public Dictionary<int, int> defenderUnitsToRows;

	[XmlIgnore]
	public Dictionary<MMC, List<SMC>> mmcToSMC;
	[XmlIgnore]
	public Dictionary<SMC, MMC> smcToMMC;
	/// <summary>
	/// The SMC's assignment as the pair (SMC id, MMC id).
	/// </summary>
	[XmlIgnore]
	public Dictionary<SMC, KeyPair> smcToKeyPair;

	public CloseCombatAttack() {
		sideWithAmbushStatus = string.Empty;
	}

	public CloseCombatAttack(Location location_) {
		location = location_;
		locationID = location_.id;
		attackerUnitIDs = new List<int>();
		defenderUnitIDs = new List<int>();
		sideWithAmbushStatus = string.Empty;
	}

	/// <summary>
	/// An attack loaded from XML finds its location and units again from their ids.
	/// </summary>
	public override void IsInitialized() {
		base.IsInitialized();
		if (location == null) {
			location = ww2t.map.GetLocationByID(locationID);
		}
		if (attackerUnits == null) {
			attackerUnits = new List<Unit>();
			foreach (int id in attackerUnitIDs) {
				attackerUnits.Add((Unit)ww2t.GetCounterByID(id));
			}
			defenderUnits = new List<Unit>();
			foreach (int id in defenderUnitIDs) {
				defenderUnits.Add((Unit)ww2t.GetCounterByID(id));
			}
		}
		if (attackerGroupsOfAttacker == null) {
			attackerGroupsOfAttacker = new List<CloseCombatGroup>();
			defenderGroupsOfAttacker = new List<CloseCombatGroup>();
			attackerGroupsOfDefender = new List<CloseCombatGroup>();
			defenderGroupsOfDefender = new List<CloseCombatGroup>();
			attackerUnitsToRows = new Dictionary<int, int>();
			defenderUnitsToRows = new Dictionary<int, int>();
			mmcToSMC = new Dictionary<MMC, List<SMC>>();
			smcToMMC = new Dictionary<SMC, MMC>();
			smcToKeyPair = new Dictionary<SMC, KeyPair>();
		}
	}

	/// <summary>
	/// Adds a unit to its side (the phase's attacker or defender) once; adding it again changes
	/// nothing.
	/// </summary>
	public void AddUnit(Unit unit) {
		if (unit.owner == ww2t.scenario.attacker) {
			if (!attackerUnits.Contains(unit)) {
				attackerUnits.Add(unit);
				attackerUnitIDs.Add(unit.id);
			}
		}
		else if (!defenderUnits.Contains(unit)) {
			defenderUnits.Add(unit);
			defenderUnitIDs.Add(unit.id);
		}
	}

	public List<Unit> GetUnits(string side) {
		if (side == ww2t.scenario.attacker) {
			return attackerUnits;
		}
		return defenderUnits;
	}

	/// <summary>
	/// Moves unit into row groupIx of groups (one past the last row opens a new group) and returns
	/// the row it ends up in.
	/// </summary>
	public int AssignToGroup(int groupIx, Unit unit, List<Unit> units, List<CloseCombatGroup> groups, Dictionary<int, int> unitsToRows) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Keeps SMC with the MMC they are assigned to after unit changed rows.
	/// </summary>
	public void UpdateSMCAssignments(int groupIx, Unit unit, List<Unit> units, List<CloseCombatGroup> groups, Dictionary<int, int> unitsToRows, bool smcLocked) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Updates the attack mode of row groupIx of ownGroups against the enemy's groups.
	/// </summary>
	public void UpdateAttackStatus(int groupIx, List<CloseCombatGroup> ownGroups, List<CloseCombatGroup> enemyGroups) {
		throw new System.NotImplementedException();
	}
}
