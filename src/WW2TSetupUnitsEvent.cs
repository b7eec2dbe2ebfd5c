/*
 * A blocking event that gives bySide the turn to set up. Its first Block puts eight rules on the
 * current phase: one for each setup action, and CommitSetupRule to finish. Each Block makes bySide
 * the actor and enables the setup menu only when bySide is the GUI's player. Free removes the same
 * rules and unblocks the event.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets bySide set up its units (place them, assign support weapons, conceal, make or remove
/// dummies, dismantle or assemble weapons), then commit.
/// </summary>
public class WW2TSetupUnitsEvent : WW2TEvent {
	public string bySide;
	private List<Rule> rules;
	private bool haveRulesBeenAdded;

	public WW2TSetupUnitsEvent() {
	}

	/// <summary>
	/// There is no previous actor: CommitSetupRule hands the turn on itself.
	/// </summary>
	public WW2TSetupUnitsEvent(bool isBlocking_, string bySide_) : base(isBlocking_, string.Empty) {
		bySide = bySide_;
		haveRulesBeenAdded = false;
	}

	public override void IsInitialized() {
		base.IsInitialized();
		hasBeenDisplayed = false;
	}

	public override void Block() {
		if (isBlocking) {
			// The flag and the rules list are private, so XmlSerializer does not save them and
			// they are rebuilt after loading. Within one session, the flag stops later Block calls
			// from adding the eight rules twice.
			if (!haveRulesBeenAdded) {
				AddRules();
			}
			ww2t.scenario.actor = bySide;
			vM.Display("EnableEventSetupUnitsMenu", new object[] { bySide == ww2t.guiActor });
			vM.Display("ShowActivePlayerColor", null);
		}
	}

	private void AddRules() {
		Phase phase = ww2t.scenarioPlayer.GetCurrentPhase();
		rules = new List<Rule>();
		rules.Add(new SetupUnitRule(phase, this));
		rules.Add(new SetupAssignSWRule(phase, this));
		rules.Add(new ConcealUnitRule(phase, this));
		rules.Add(new CreateDummyUnitRule(phase, this));
		rules.Add(new RemoveDummyUnitRule(phase, this));
		rules.Add(new DisassembleSWRule(phase, this));
		rules.Add(new ReassembleSWRule(phase, this));
		rules.Add(new CommitSetupRule(phase, this));
		foreach (Rule rule in rules) {
			phase.AddRule(rule);
		}
		haveRulesBeenAdded = true;
	}

	public override void Free() {
		// rules is filled only in AddRules, so Free needs Block to have run with isBlocking set.
		foreach (Rule rule in rules) {
			ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(rule);
		}
		ww2t.scenarioPlayer.UnblockEvent(this);
	}

	public override void Display() {
		ViewEvent viewEvent = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());
		viewEvent.AddLine();
		viewEvent.AddValue("Set up Units", Color.white);
		viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(bySide), Color.cyan);
		viewEvent.AddLine();
		viewEvent.AddValue("Commit Setup to continue", Color.yellow);
		ww2t.game.vM.Display("ShowEventColored", new object[] { viewEvent, Color.red });
		hasBeenDisplayed = true;
	}
}
