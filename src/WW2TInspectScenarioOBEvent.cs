/*
 * A blocking event that gives bySide the turn to look over the order of battle. Block adds an
 * EndInspectionRule to the current phase, makes bySide the actor and enables the inspection menu
 * only when bySide is the GUI's player. Free takes the rule out and unblocks the event.
 */
using UnityEngine;

/// <summary>
/// Lets bySide inspect the scenario's order of battle before setting up, until it ends the
/// inspection.
/// </summary>
public class WW2TInspectScenarioOBEvent : WW2TEvent {
	public string bySide;
	private EndInspectionRule endInspectionRule;
	private bool haveRulesBeenAdded;

	public WW2TInspectScenarioOBEvent() {
	}

	/// <summary>
	/// There is no previous actor: EndInspectionRule hands the turn on itself.
	/// </summary>
	public WW2TInspectScenarioOBEvent(bool isBlocking_, string bySide_) : base(isBlocking_, string.Empty) {
		bySide = bySide_;
		haveRulesBeenAdded = false;
	}

	public override void IsInitialized() {
		base.IsInitialized();
		hasBeenDisplayed = false;
	}

	public override void Block() {
		if (isBlocking) {
			// The flag is private, so XmlSerializer does not save it. After loading, the flag is
			// false again and the rule is added anew, while repeated Block calls in one session
			// add the rule only once.
			if (!haveRulesBeenAdded) {
				AddRules();
			}
			ww2t.scenario.actor = bySide;
			vM.Display("EnableEventInspectScenarioOBMenu", new object[] { bySide == ww2t.guiActor });
			vM.Display("ShowActivePlayerColor", null);
		}
	}

	private void AddRules() {
		endInspectionRule = new EndInspectionRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(endInspectionRule);
		haveRulesBeenAdded = true;
	}

	public override void Free() {
		// Free removes the rule that Block added, so it expects Block to have run in this same
		// phase.
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(endInspectionRule);
		ww2t.scenarioPlayer.UnblockEvent(this);
	}

	public override void Display() {
		ViewEvent viewEvent = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());
		viewEvent.AddLine();
		viewEvent.AddValue("Inspect Scenario OB", Color.white);
		viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(bySide), Color.cyan);
		viewEvent.AddLine();
		viewEvent.AddValue("End Inspection to continue", Color.yellow);
		ww2t.game.vM.Display("ShowEventColored", new object[] { viewEvent, Color.red });
		hasBeenDisplayed = true;
	}
}
