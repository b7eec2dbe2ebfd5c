using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Resolves the close combat of a location once both sides have arranged their groups in the
/// close combat inspector and submitted them. Each attacking row of a side attacks the enemy units
/// of its row: its strength (MMC their FP, SMC on their own 1, SMC with their MMC add their
/// leadership instead) against the strength of the attacked units gives the odds, and the close
/// combat table (FILE in the data folder) the kill number. The side with ambush attacks first,
/// else both at once. Units still facing enemies stay locked in melee into the next turn;
/// survivors withdrawing from melee leave.
/// </summary>
public class CloseCombatRule : AbstractPhaseRule {
	public static string FILE = "closecombattable.txt";
	private static List<int[]> table;

	public CloseCombatRule(Phase phase_) : base(phase_) {
		priority = 100;
	}

	public override bool Test_UI(string actor) {
		bool ok = Test(actor);
		if (ok) {
			vM.Display("EnableButton", "Close Combat");
			tooltip = "Open the Close Combat Inspector of the selected location";
		}
		else {
			vM.Display("DisableButton", "Close Combat");
		}
		return ok;
	}

	/// <summary>
	/// The close combat of the actor's (first) selected location.
	/// </summary>
	public override bool Test(string actor) {
		List<Location> locations = ww2t.selection.GetLocations(actor);
		CloseCombatAttack ccA = null;
		return Test(actor, locations.Count > 0 ? locations[0].id.ToString() : string.Empty, ref ccA);
	}

	public bool Test(string actor, string locationID, ref CloseCombatAttack ccA) {
		canDo = base.Test(actor);
		Location location = null;
		if (canDo) {
			if (locationID != string.Empty) {
				location = ww2t.map.GetLocationByID(int.Parse(locationID));
			}
			if (location == null || !ww2t.scenario.IsCloseCombatAttackLocation(location)) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
				canDo = false;
			}
		}
		if (canDo) {
			ccA = ww2t.scenario.GetCloseCombatAttack(location);
			if (ccA.isResolved) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
				canDo = false;
			}
			else if (actor == ww2t.scenario.attacker ? ccA.isSubmittedByAttacker : ccA.isSubmittedByDefender) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
				canDo = false;
			}
		}
		return canDo;
	}

	/// <summary>
	/// The toolbar's Close Combat button: opens the close combat inspector on this screen.
	/// </summary>
	public void Command_CloseCombat_UI(string actor) {
		if (Test(actor)) {
			vM.closeCombatInspector.SetActive(true);
			vM.Display("RefreshCCView", ww2t.selection.GetLocations(actor)[0]);
		}
		else {
			Log();
		}
	}

	/// <summary>
	/// Submits the actor's arrangement; the second submission resolves the close combat.
	/// </summary>
	public void Command_CloseCombat(string actor, string locationID) {
		CloseCombatAttack ccA = null;
		if (Test(actor, locationID, ref ccA)) {
			if (actor == ww2t.scenario.attacker) {
				ccA.isSubmittedByAttacker = true;
			}
			else {
				ccA.isSubmittedByDefender = true;
			}
			vM.Log("Close Combat in Location #" + ccA.location.id + " submitted by " + ww2t.scenario.GetNationalityBySide(actor));
			if (ccA.isSubmittedByAttacker && ccA.isSubmittedByDefender) {
				Resolve(ccA);
			}
			vM.Display("RefreshCCView", ccA.location);
			phase.Test_UI(ww2t.guiActor);
		}
		else {
			Log();
		}
	}

	public void Command_AskCanCloseCombat(string actor, string item) {
		ShowTooltip(actor, item);
	}

	/// <summary>
	/// The kill number of attack strength against defense strength: that of the highest row of the
	/// table whose odds the attack reaches, 0 below the first row.
	/// </summary>
	public static int KillNumber(float attack, float defense) {
		if (table == null) {
			table = new List<int[]>();
			foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, FILE))) {
				if (line.Trim() != string.Empty && !line.StartsWith("#")) {
					table.Add(System.Array.ConvertAll(line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries), int.Parse));
				}
			}
		}
		int kill = 0;
		foreach (int[] row in table) {
			if (attack * row[1] >= defense * row[0]) {
				kill = row[2];
			}
		}
		return kill;
	}

	private void Resolve(CloseCombatAttack ccA) {
		ViewEvent viewEvent = new ViewEvent(ccA.location);
		int line = viewEvent.AddLine();
		viewEvent.AddValue(line, "Close Combat", Color.black);
		viewEvent.AddValue(line, "Location #" + ccA.location.id, Color.blue);
		List<Unit> killed = new List<Unit>();
		List<Unit> reduced = new List<Unit>();
		string attacker = ww2t.scenario.attacker;
		string defender = ww2t.scenario.defender;
		// Ambush: the side with it attacks first, and only the other side's survivors attack back.
		if (ccA.sideWithAmbushStatus != string.Empty) {
			Attack(ccA, ccA.sideWithAmbushStatus, viewEvent, killed, reduced);
			Apply(ccA, killed, reduced);
			Attack(ccA, ww2t.scenario.GetOtherSide(ccA.sideWithAmbushStatus), viewEvent, killed, reduced);
		}
		else {
			Attack(ccA, attacker, viewEvent, killed, reduced);
			Attack(ccA, defender, viewEvent, killed, reduced);
		}
		Apply(ccA, killed, reduced);
		foreach (Unit unit in ccA.location.GetUnits(attacker).Concat(ccA.location.GetUnits(defender)).ToArray()) {
			if (unit.isWithdrawingFromMelee) {
				unit.isWithdrawingFromMelee = false;
				unit.isInMelee = false;
				Location to = ww2t.map.GetLocationByID(unit.withdrawToLocation);
				unit.Move(ww2t.terrainChart.GetMF(ccA.location, to), to);
				vM.Log("Unit #" + unit.id + " withdraws from Melee to Location #" + to.id);
			}
		}
		bool melee = ccA.location.GetUnits(attacker).Count > 0 && ccA.location.GetUnits(defender).Count > 0;
		foreach (Unit unit in ccA.location.GetUnits(attacker).Concat(ccA.location.GetUnits(defender))) {
			unit.isInMelee = melee;
			unit.Refresh();
		}
		line = viewEvent.AddLine();
		viewEvent.AddValue(line, melee ? "Melee continues" : "Close Combat over", Color.red);
		vM.Display("ShowEvent", viewEvent);
		vM.Log(melee ? "Melee continues in Location #" + ccA.location.id : "Close Combat over in Location #" + ccA.location.id);
		ccA.isResolved = true;
		ccA.Restart();
	}

	/// <summary>
	/// The attacks of the side's attacking rows, each a line of the event with its roll and result.
	/// </summary>
	private void Attack(CloseCombatAttack ccA, string side, ViewEvent viewEvent, List<Unit> killed, List<Unit> reduced) {
		bool isAttacker = side == ww2t.scenario.attacker;
		List<CloseCombatGroup> own = isAttacker ? ccA.attackerGroupsOfAttacker : ccA.defenderGroupsOfDefender;
		List<CloseCombatGroup> enemy = isAttacker ? ccA.defenderGroupsOfAttacker : ccA.attackerGroupsOfDefender;
		for (int row = 0; row < own.Count && row < enemy.Count; row++) {
			List<Unit> attackers = Units(own[row]).FindAll(u => !u.isBroken && !u.isWithdrawingFromMelee);
			List<Unit> targets = Units(enemy[row]);
			if (!own[row].isAttacking || attackers.Count == 0 || targets.Count == 0) {
				continue;
			}
			float attack = 0;
			float defense = 0;
			DRM drm = new DRM();
			int? leadership = null;
			foreach (Unit unit in attackers) {
				if (unit.Is(typeof(SMC)) && ccA.smcToMMC.ContainsKey((SMC)unit) && attackers.Contains(ccA.smcToMMC[(SMC)unit])) {
					if (unit.Is(typeof(Leader))) {
						leadership = Mathf.Min(leadership ?? 99, ((Leader)unit).GetLeadershipDRM());
					}
				}
				else {
					attack += Strength(unit);
				}
				if (unit.isExhausted) {
					drm.SetModifier(DRModifier.CX());
				}
				if (unit.isPinned) {
					drm.SetModifier(DRModifier.PINNED(1f));
				}
			}
			if (leadership != null) {
				drm.SetModifier(DRModifier.LEADERSHIP((float)leadership));
			}
			foreach (Unit unit in targets) {
				defense += Strength(unit);
				if (unit.isWithdrawingFromMelee) {
					drm.SetModifier(new DRModifier("Withdrawing", -2f));
				}
			}
			if (ccA.sideWithAmbushStatus != string.Empty) {
				drm.SetModifier(new DRModifier("Ambush", ccA.sideWithAmbushStatus == side ? -1f : 1f));
			}
			int kill = KillNumber(attack, defense);
			DiceRoll dr = ww2t.dice.Roll(2);
			int finalDR = dr.sum + (int)drm.result;
			string result = "No effect";
			if (finalDR <= kill) {
				killed.AddRange(targets);
				result = "Eliminated";
			}
			else if (finalDR == kill + 1) {
				Unit unit = ww2t.dice.RandomSelectUnits(targets)[0];
				reduced.Add(unit);
				result = "Casualty Reduction of Unit #" + unit.id;
			}
			int line = viewEvent.AddLine();
			viewEvent.AddValue(line, ww2t.scenario.GetNationalityBySide(side) + " Group " + row, Color.blue);
			viewEvent.AddValue(line, Ids(attackers) + " FP " + attack + " vs " + Ids(targets) + " FP " + defense + " kill " + kill
				+ " DR " + dr.sum + (drm.result < 0 ? " -" : " +") + Mathf.Abs(drm.result) + " DRM = " + finalDR, Color.black);
			viewEvent.AddValue(line, result, Color.red);
		}
	}

	/// <summary>
	/// The group's units still in play.
	/// </summary>
	private List<Unit> Units(CloseCombatGroup group) {
		List<Unit> units = new List<Unit>();
		foreach (int id in group.unitIDs) {
			Unit unit = (Unit)ww2t.GetCounterByID(id);
			if (unit != null) {
				units.Add(unit);
			}
		}
		return units;
	}

	private static float Strength(Unit unit) {
		return unit.Is(typeof(MMC)) ? ((MMC)unit).fp : 1f;
	}

	private static string Ids(List<Unit> units) {
		return "#" + string.Join(" #", units.ConvertAll(u => u.id));
	}

	/// <summary>
	/// Eliminates and reduces the units; a reduced unit's remains take its place in the groups.
	/// </summary>
	private static void Apply(CloseCombatAttack ccA, List<Unit> killed, List<Unit> reduced) {
		foreach (Unit unit in killed) {
			unit.KillInAction();
		}
		foreach (Unit unit in reduced) {
			Infantry left = unit.isKIA || unit.isRemoved ? null : unit.CasualtyReduction(false);
			foreach (CloseCombatGroup group in ccA.attackerGroupsOfAttacker.Concat(ccA.defenderGroupsOfAttacker).Concat(ccA.attackerGroupsOfDefender).Concat(ccA.defenderGroupsOfDefender)) {
				int i = group.unitIDs.IndexOf(unit.id);
				if (left != null && i >= 0) {
					group.unitIDs[i] = left.id;
				}
			}
		}
		killed.Clear();
		reduced.Clear();
	}
}
