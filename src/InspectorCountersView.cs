using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The counters inspector: a tab for each side, then the inspected player counters, a row for each
/// location, each counter a button with its values (InspectorCountersInput sends the clicks); an
/// enemy unit concealed from the player at the screen only a button `concealed SIDE`.
/// </summary>
public class InspectorCountersView : InspectorView {
	/// <summary>
	/// The counter id shown in each cell, keyed by KeyPair(row, column).
	/// </summary>
	public Dictionary<KeyPair, int> counterRowsColsToID = new Dictionary<KeyPair, int>();

	/// <summary>
	/// Shows the side tabs and the counters, or nothing for null (no hex inspected).
	/// </summary>
	public void InspectCounters(List<PlayerCounter> playerCounters) {
		foreach (Transform child in transform) {
			Destroy(child.gameObject);
		}
		counterRowsColsToID.Clear();
		if (playerCounters == null) {
			return;
		}
		InspectorCountersInput input = GetComponent<InspectorCountersInput>();
		AddButton("Inspect Attacker", input).onClick.AddListener(input.InspectAttacker);
		AddButton("Inspect Defender", input).onClick.AddListener(input.InspectDefender);
		if (playerCounters.Count == 0) {
			AddText("No counters of this side");
		}
		List<int> rows = new List<int>();
		foreach (PlayerCounter pc in playerCounters) {
			if (!rows.Contains(pc.locationID)) {
				rows.Add(pc.locationID);
			}
		}
		for (int row = 0; row < rows.Count; row++) {
			AddText("Location " + rows[row]);
			int col = 0;
			foreach (PlayerCounter pc in playerCounters.FindAll(p => p.locationID == rows[row])) {
				KeyPair cell = new KeyPair(row, col++);
				counterRowsColsToID.Add(cell, pc.id);
				bool concealed = MapView.IsConcealedFromPlayer(pc.ww2t, pc);
				AddButton(concealed ? "concealed " + pc.owner : "Counter " + pc.id, input).onClick.AddListener(delegate { input.Clicked(cell.x, cell.y); });
				if (!concealed) {
					AddText(Values(pc));
				}
			}
		}
	}

	/// <summary>
	/// The counter's printed values and state, e.g. "German Squad 1 4-6-7", "Russian Leader 8-1",
	/// "German LightMachineGun 3-8 ROF 1 held by counter 4 covered arc S", in the movement phase the
	/// MF the attacker's units have left once they have some (or that their move ended), and its
	/// setup condition.
	/// </summary>
	private static string Values(PlayerCounter pc) {
		string s = pc.nationality + " " + pc.GetType();
		if (pc.Is(typeof(MMC))) {
			MMC mmc = (MMC)pc;
			s += " " + mmc.clazz + " " + mmc.fp + "-" + mmc.range + "-" + mmc.morale;
		}
		else if (pc.Is(typeof(Leader))) {
			Leader leader = (Leader)pc;
			s += " " + leader.morale + (leader.leadershipDRM > 0 ? "+" : "-") + Mathf.Abs(leader.leadershipDRM);
		}
		else if (pc.Is(typeof(SupportWeapon))) {
			SupportWeapon sw = (SupportWeapon)pc;
			s += " " + sw.fp + "-" + sw.range + " ROF " + sw.rateOfFire + (sw.isPossessed ? " held by counter " + sw.isPossessedByInfantryID : string.Empty)
				+ (sw.isDismantled ? " dismantled" : string.Empty) + (sw.isMalfunctioned ? " malfunctioned" : string.Empty)
				+ (sw.HasCoveredArc() ? " covered arc " + sw.coveredArc.direction + (sw.coveredArc.isValid ? string.Empty : " not valid") : string.Empty);
		}
		if (pc.Is(typeof(Unit))) {
			Unit unit = (Unit)pc;
			s += (unit.isBroken ? " broken" : string.Empty) + (unit.isPinned ? " pinned" : string.Empty) + (unit.IsConcealed() ? " concealed" : string.Empty)
				+ (unit.isExhausted ? " CX" : string.Empty) + (unit.isTemporarilyImmobilized ? " TI" : string.Empty);
			if (unit.owner == unit.ww2t.scenario.attacker && unit.ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT) {
				s += unit.hasMoveEnded ? " move ended" : unit.mf > 0 || unit.mfSpent > 0 ? " MF " + unit.mf + " left" : string.Empty;
			}
		}
		return s + ", setup turn " + pc.setupCondition.turn + " phase " + pc.setupCondition.phase + " area " + pc.setupCondition.setupAreaID;
	}
}
