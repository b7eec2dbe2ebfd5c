using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The close combat inspector (Canvas/Close Combat Inspector): the close combat of one location as
/// the player at the screen arranges it. Each group row shows that player's units, the enemy units
/// they attack and the row's attack mode (a click switches it). A click on a unit picks it, "To
/// Group N" moves the picked unit into that row and "To New Group" into a new one; a click on an
/// own MMC with an own SMC picked assigns the SMC to it. CloseCombatInspectorInput sends the clicks.
/// The inspector draws itself again whenever what it shows changes.
/// </summary>
public class CloseCombatInspectorView : AbstractView {
	public GameObject textPrefab;
	public GameObject buttonPrefab;
	private Location location;
	private Unit picked;
	private string shown;

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}

	/// <summary>
	/// Shows the close combat attack of location again after a change.
	/// </summary>
	public void RefreshCCView(Location location_) {
		if (location != location_) {
			picked = null;
		}
		location = location_;
		shown = null;
	}

	void Update() {
		List<KeyValuePair<string, UnityAction>> items = Items();
		string state = string.Join("|", items.ConvertAll(item => item.Key + (item.Value == null ? "" : "[]")));
		if (state == shown) {
			return;
		}
		shown = state;
		foreach (Transform child in transform) {
			Destroy(child.gameObject);
		}
		CloseCombatInspectorInput input = GetComponent<CloseCombatInspectorInput>();
		foreach (KeyValuePair<string, UnityAction> item in items) {
			GameObject go = Instantiate(item.Value == null ? textPrefab : buttonPrefab);
			go.transform.SetParent(transform, false);
			go.GetComponentInChildren<Text>().text = item.Key;
			if (item.Value != null) {
				go.GetComponent<ButtonEventHandler>().Initialize(input, item.Key);
				go.GetComponent<Button>().onClick.AddListener(item.Value);
			}
		}
	}

	/// <summary>
	/// The texts (no action) and buttons of the inspector, in order.
	/// </summary>
	private List<KeyValuePair<string, UnityAction>> Items() {
		List<KeyValuePair<string, UnityAction>> items = new List<KeyValuePair<string, UnityAction>>();
		WW2T ww2t = vM.game.ww2t;
		CloseCombatInspectorInput input = GetComponent<CloseCombatInspectorInput>();
		if (location == null || !ww2t.scenario.IsCloseCombatAttackLocation(location)) {
			items.Add(new KeyValuePair<string, UnityAction>("No Close Combat here", null));
			items.Add(new KeyValuePair<string, UnityAction>("Close Inspector", input.Close));
			return items;
		}
		Scenario scenario = ww2t.scenario;
		CloseCombatAttack ccA = scenario.GetCloseCombatAttack(location);
		bool isAttacker = ww2t.guiActor == scenario.attacker;
		List<CloseCombatGroup> own = isAttacker ? ccA.attackerGroupsOfAttacker : ccA.defenderGroupsOfDefender;
		List<CloseCombatGroup> enemy = isAttacker ? ccA.defenderGroupsOfAttacker : ccA.attackerGroupsOfDefender;
		items.Add(Text("Close Combat in Location #" + location.id + (ccA.isResolved ? " resolved" : "")
			+ (ccA.sideWithAmbushStatus != string.Empty ? ", ambush " + scenario.GetNationalityBySide(ccA.sideWithAmbushStatus) : "")));
		items.Add(Text(State(scenario.attacker, ccA.attackerSMCLocked, ccA.isSubmittedByAttacker) + ", " + State(scenario.defender, ccA.defenderSMCLocked, ccA.isSubmittedByDefender)));
		for (int row = 0; row < Mathf.Max(own.Count, enemy.Count); row++) {
			int r = row;
			items.Add(Text("Group " + row));
			if (row < own.Count) {
				AddUnits(items, own[row], ccA, input);
				items.Add(new KeyValuePair<string, UnityAction>("Group " + row + (own[row].isAttacking ? " attacks" : " holds"), () => input.SwitchCCAttackMode(location, r)));
			}
			items.Add(Text("vs"));
			if (row < enemy.Count) {
				AddUnits(items, enemy[row], ccA, input);
			}
			items.Add(new KeyValuePair<string, UnityAction>("To Group " + row, () => MovePicked(r, input)));
		}
		items.Add(new KeyValuePair<string, UnityAction>("To New Group", () => MovePicked((picked != null && picked.owner == ww2t.guiActor ? own : enemy).Count, input)));
		if (picked != null) {
			items.Add(Text("Picked Unit #" + picked.id));
		}
		items.Add(new KeyValuePair<string, UnityAction>("Submit Close Combat", () => input.CloseCombat(location.id)));
		items.Add(new KeyValuePair<string, UnityAction>("Close Inspector", input.Close));
		return items;
	}

	private string State(string side, bool smcLocked, bool submitted) {
		return vM.game.ww2t.scenario.GetNationalityBySide(side) + (smcLocked ? " SMC locked" : " SMC not locked") + (submitted ? " submitted" : "");
	}

	private static KeyValuePair<string, UnityAction> Text(string text) {
		return new KeyValuePair<string, UnityAction>(text, null);
	}

	/// <summary>
	/// A button per unit of the group, each followed by its values.
	/// </summary>
	private void AddUnits(List<KeyValuePair<string, UnityAction>> items, CloseCombatGroup group, CloseCombatAttack ccA, CloseCombatInspectorInput input) {
		foreach (int id in group.unitIDs) {
			Unit unit = (Unit)vM.game.ww2t.GetCounterByID(id);
			string values = unit.nationality + " " + unit.GetType();
			if (unit.Is(typeof(MMC))) {
				MMC mmc = (MMC)unit;
				values += " " + mmc.fp + "-" + mmc.range + "-" + mmc.morale;
			}
			else if (unit.Is(typeof(Leader))) {
				Leader leader = (Leader)unit;
				values += " " + leader.morale + (leader.leadershipDRM > 0 ? "+" : "-") + Mathf.Abs(leader.leadershipDRM);
			}
			if (unit.Is(typeof(SMC)) && ccA.smcToMMC.ContainsKey((SMC)unit)) {
				values += " with #" + ccA.smcToMMC[(SMC)unit].id;
			}
			values += (unit.isBroken ? " broken" : "") + (unit.isPinned ? " pinned" : "") + (unit.isInMelee ? " in melee" : "") + (unit.isWithdrawingFromMelee ? " withdrawing" : "");
			items.Add(new KeyValuePair<string, UnityAction>("Unit #" + id, () => Pick(unit, input)));
			items.Add(Text(values));
		}
	}

	/// <summary>
	/// Picks the unit, or assigns the picked own SMC to it when it is an own MMC.
	/// </summary>
	private void Pick(Unit unit, CloseCombatInspectorInput input) {
		string actor = vM.game.ww2t.guiActor;
		if (picked != null && picked.owner == actor && picked.Is(typeof(SMC)) && unit.owner == actor && unit.Is(typeof(MMC))) {
			input.AssignSMCToCCMMC(location.id, picked.id, unit.id);
			picked = null;
		}
		else {
			picked = picked == unit ? null : unit;
		}
	}

	private void MovePicked(int row, CloseCombatInspectorInput input) {
		if (picked != null) {
			input.AssignUnitToCCGroup(location.id, row, picked.id);
			picked = null;
		}
	}
}
