using System.Collections.Generic;

/// <summary>
/// What the inspectors show: the locations of one hex (InspectorHexView) and the player counters
/// of one or more hexes, one side at a time (InspectorCountersView). Inspecting is local to the
/// player at the screen and is not sent over the network.
/// </summary>
public class Inspection : AbstractFact {
	private Hex hex;
	private List<Hex> counterHexes;
	/// <summary>
	/// The side whose counters the counters inspector shows.
	/// </summary>
	private string side;

	public override void IsInitialized() {
		base.IsInitialized();
		counterHexes = new List<Hex>();
		side = Scenario.SCENARIO_ATTACKER;
	}

	public void Command_InspectHex(string actor, string x_, string y_) {
		hex = ww2t.map.GetHex(int.Parse(x_), int.Parse(y_));
		Refresh();
	}

	public void Command_InspectPlayerCountersNew(string actor, string x_, string y_) {
		InspectPlayerCountersNew(ww2t.map.GetHex(int.Parse(x_), int.Parse(y_)));
	}

	public void Command_InspectPlayerCountersAdd(string actor, string x_, string y_) {
		Hex counterHex = ww2t.map.GetHex(int.Parse(x_), int.Parse(y_));
		if (!counterHexes.Contains(counterHex)) {
			counterHexes.Add(counterHex);
		}
		Refresh();
	}

	/// <summary>
	/// Closing the scenario, or the editor with it, or leaving play empties both inspectors.
	/// </summary>
	public void Command_CloseScenario(string actor) {
		Clear();
	}

	public void Command_ExitPlay(string actor) {
		Clear();
	}

	public void Command_CloseScenarioEditor(string actor) {
		Clear();
	}

	public void Command_InspectCountersAttacker(string actor) {
		side = Scenario.SCENARIO_ATTACKER;
		Refresh();
	}

	public void Command_InspectCountersDefender(string actor) {
		side = Scenario.SCENARIO_DEFENDER;
		Refresh();
	}

	/// <summary>
	/// Shows the player counters of the hex instead of those shown.
	/// </summary>
	public void InspectPlayerCountersNew(Hex counterHex) {
		counterHexes.Clear();
		counterHexes.Add(counterHex);
		Refresh();
	}

	/// <summary>
	/// Shows nothing in either inspector.
	/// </summary>
	public void Clear() {
		hex = null;
		counterHexes.Clear();
		Refresh();
	}

	/// <summary>
	/// Shows the inspected hex and the counters of the inspected side now on the inspected hexes
	/// that the player at the screen may see; null for either when nothing is inspected there.
	/// </summary>
	public void Refresh() {
		List<PlayerCounter> playerCounters = new List<PlayerCounter>();
		foreach (Hex counterHex in counterHexes) {
			foreach (PlayerCounter pc in counterHex.GetPlayerCounters()) {
				if (pc.owner == side && !MapView.IsHiddenFromPlayer(ww2t, pc)) {
					playerCounters.Add(pc);
				}
			}
		}
		vM.Display("InspectHex", hex);
		vM.Display("InspectCounters", counterHexes.Count > 0 ? playerCounters : null);
	}
}
