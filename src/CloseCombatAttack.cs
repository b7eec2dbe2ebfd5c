using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// The close combat in one location, kept in Scenario.closeCombatAttacks: the attacker's and the
/// defender's units there, how each side groups both sides' units into rows (the attacker's view
/// and the defender's view: in a side's view its own row N attacks the enemy units of row N),
/// which SMC fights with which MMC, ambush, and the submission and resolution state. The groups
/// and the SMC assignments are saved with it, so a saved close combat resumes as it was.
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
	public List<CloseCombatGroup> attackerGroupsOfAttacker;
	public List<CloseCombatGroup> defenderGroupsOfAttacker;
	public List<CloseCombatGroup> attackerGroupsOfDefender;
	public List<CloseCombatGroup> defenderGroupsOfDefender;
	/// <summary>
	/// Unit id to row index, in the attacker's and in the defender's arrangement (made from the
	/// groups).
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
	/// The SMC's assignment as the pair (SMC id, MMC id), the pairs of smcAssignments.
	/// </summary>
	[XmlIgnore]
	public Dictionary<SMC, KeyPair> smcToKeyPair;
	/// <summary>
	/// Every SMC's (SMC id, MMC id) pair; an SMC that fights on its own has MMC id Counter.NONE.
	/// </summary>
	public List<KeyPair> smcAssignments;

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
	/// An attack loaded from XML finds its location, units, rows and SMC assignments again from
	/// their ids.
	/// </summary>
	public override void IsInitialized() {
		base.IsInitialized();
		if (location == null) {
			location = ww2t.map.GetLocationByID(locationID);
		}
		if (attackerUnits == null) {
			attackerUnits = attackerUnitIDs.ConvertAll(id => (Unit)ww2t.GetCounterByID(id));
			defenderUnits = defenderUnitIDs.ConvertAll(id => (Unit)ww2t.GetCounterByID(id));
		}
		if (attackerGroupsOfAttacker == null) {
			attackerGroupsOfAttacker = new List<CloseCombatGroup>();
			defenderGroupsOfAttacker = new List<CloseCombatGroup>();
			attackerGroupsOfDefender = new List<CloseCombatGroup>();
			defenderGroupsOfDefender = new List<CloseCombatGroup>();
			smcAssignments = new List<KeyPair>();
		}
		attackerUnitsToRows = Rows(attackerGroupsOfAttacker, defenderGroupsOfAttacker);
		defenderUnitsToRows = Rows(defenderGroupsOfDefender, attackerGroupsOfDefender);
		mmcToSMC = new Dictionary<MMC, List<SMC>>();
		smcToMMC = new Dictionary<SMC, MMC>();
		smcToKeyPair = new Dictionary<SMC, KeyPair>();
		foreach (Unit unit in attackerUnits.FindAll(u => u.Is(typeof(MMC))).Concat(defenderUnits.FindAll(u => u.Is(typeof(MMC))))) {
			mmcToSMC.Add((MMC)unit, new List<SMC>());
		}
		foreach (KeyPair pair in smcAssignments) {
			SMC smc = (SMC)ww2t.GetCounterByID(pair.x);
			smcToKeyPair.Add(smc, pair);
			if (pair.y != Counter.NONE) {
				MMC mmc = (MMC)ww2t.GetCounterByID(pair.y);
				smcToMMC.Add(smc, mmc);
				mmcToSMC[mmc].Add(smc);
			}
		}
	}

	private static Dictionary<int, int> Rows(params List<CloseCombatGroup>[] groupsOfBothSides) {
		Dictionary<int, int> rows = new Dictionary<int, int>();
		foreach (List<CloseCombatGroup> groups in groupsOfBothSides) {
			for (int row = 0; row < groups.Count; row++) {
				foreach (int id in groups[row].unitIDs) {
					rows.Add(id, row);
				}
			}
		}
		return rows;
	}

	/// <summary>
	/// Adds a unit to its side (the phase's attacker or defender) once, in the first row of both
	/// arrangements, an SMC fighting on its own; adding it again changes nothing.
	/// </summary>
	public void AddUnit(Unit unit) {
		bool isAttacker = unit.owner == ww2t.scenario.attacker;
		List<Unit> units = isAttacker ? attackerUnits : defenderUnits;
		if (units.Contains(unit)) {
			return;
		}
		units.Add(unit);
		(isAttacker ? attackerUnitIDs : defenderUnitIDs).Add(unit.id);
		AssignToGroup(0, unit, units, isAttacker ? attackerGroupsOfAttacker : defenderGroupsOfAttacker, attackerUnitsToRows);
		AssignToGroup(0, unit, units, isAttacker ? attackerGroupsOfDefender : defenderGroupsOfDefender, defenderUnitsToRows);
		if (unit.Is(typeof(MMC))) {
			mmcToSMC.Add((MMC)unit, new List<SMC>());
		}
		else if (unit.Is(typeof(SMC))) {
			KeyPair pair = new KeyPair(unit.id, Counter.NONE);
			smcAssignments.Add(pair);
			smcToKeyPair.Add((SMC)unit, pair);
		}
	}

	public List<Unit> GetUnits(string side) {
		if (side == ww2t.scenario.attacker) {
			return attackerUnits;
		}
		return defenderUnits;
	}

	/// <summary>
	/// Starts the attack over with the units now in its location, each side in one row: a
	/// resolved close combat keeps only its survivors, and ambush belongs to its first round.
	/// </summary>
	public void Restart() {
		sideWithAmbushStatus = string.Empty;
		attackerUnits = new List<Unit>();
		defenderUnits = new List<Unit>();
		attackerUnitIDs.Clear();
		defenderUnitIDs.Clear();
		attackerGroupsOfAttacker = null;
		IsInitialized();
		foreach (Unit unit in location.GetUnits(ww2t.scenario.attacker).Concat(location.GetUnits(ww2t.scenario.defender))) {
			AddUnit(unit);
		}
	}

	/// <summary>
	/// Moves unit into row groupIx of groups (one past the last row opens a new group, which
	/// attacks) and returns the row it ends up in.
	/// </summary>
	public int AssignToGroup(int groupIx, Unit unit, List<Unit> units, List<CloseCombatGroup> groups, Dictionary<int, int> unitsToRows) {
		if (groupIx >= groups.Count) {
			groupIx = groups.Count;
			groups.Add(new CloseCombatGroup { isAttacking = true });
		}
		int row;
		if (unitsToRows.TryGetValue(unit.id, out row)) {
			groups[row].unitIDs.Remove(unit.id);
		}
		groups[groupIx].unitIDs.Add(unit.id);
		unitsToRows[unit.id] = groupIx;
		return groupIx;
	}

	/// <summary>
	/// Keeps SMC with the MMC they are assigned to after unit changed rows in its own side's
	/// arrangement: an MMC takes its SMC along, and an SMC taken away from its MMC goes back to
	/// it once the SMC are locked, else fights on its own from then on. How a side arranges the
	/// enemy's units is its own choice.
	/// </summary>
	public void UpdateSMCAssignments(int groupIx, Unit unit, List<Unit> units, List<CloseCombatGroup> groups, Dictionary<int, int> unitsToRows, bool smcLocked) {
		if ((unitsToRows == attackerUnitsToRows) != (unit.owner == ww2t.scenario.attacker)) {
			return;
		}
		if (unit.Is(typeof(MMC))) {
			foreach (KeyValuePair<SMC, MMC> assignment in smcToMMC) {
				if (assignment.Value == unit) {
					AssignToGroup(groupIx, assignment.Key, units, groups, unitsToRows);
				}
			}
		}
		else if (unit.Is(typeof(SMC)) && smcToMMC.ContainsKey((SMC)unit) && unitsToRows[smcToMMC[(SMC)unit].id] != groupIx) {
			SMC smc = (SMC)unit;
			if (smcLocked) {
				AssignToGroup(unitsToRows[smcToMMC[smc].id], smc, units, groups, unitsToRows);
			}
			else {
				mmcToSMC[smcToMMC[smc]].Remove(smc);
				smcToMMC.Remove(smc);
				smcToKeyPair[smc].y = Counter.NONE;
			}
		}
	}

	/// <summary>
	/// Row groupIx of ownGroups attacks when the enemy's row of the same index holds units, else
	/// it holds.
	/// </summary>
	public void UpdateAttackStatus(int groupIx, List<CloseCombatGroup> ownGroups, List<CloseCombatGroup> enemyGroups) {
		ownGroups[groupIx].isAttacking = groupIx < enemyGroups.Count && enemyGroups[groupIx].unitIDs.Count > 0;
	}
}
