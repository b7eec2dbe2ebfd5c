/// <summary>
/// Advance phase: only the attacker acts and ends the phase, advancing stacks one Location each
/// and transferring support weapons.
/// </summary>
public class AdvancePhase : AbstractPhase {
	public AdvancePhase() : base() {
		priority = 110;
	}

	public override void IsInitialized() {
		base.IsInitialized();

		// Each rule goes into the list and is then handed to WW2T, so Remove can later take every
		// one of them out again.
		rules.Add(new AdvanceRule(this));
		rules.Add(new TransferSWRule(this));

		foreach (Rule rule in rules) {
			ww2t.Add(rule);
		}
	}

	public override void StartPhase() {
		ww2t.scenario.actor = ww2t.scenario.attacker;
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;

		vM.Log("Advance Phase started");
	}

	public override void EndPhase() {
		// The advancing stacks are cleared so they do not leak into close combat.
		ww2t.scenario.ResetMovingStacks();
		vM.Log("Advance Phase ended");
		ww2t.scenarioPlayer.NextPhase();
	}

	public override void Test_UI(string actor) {
		base.Test_UI(actor);
		// Rules retest their buttons only for the player at the screen; another actor's command
		// leaves the rule buttons untouched.
		if (actor == ww2t.guiActor) {
			foreach (Rule rule in rules) {
				rule.Test_UI(actor);
			}
		}
	}

	public override bool TestCanEndPhase(string actor) {
		// The base checks come first, so the side-specific tooltips below only replace a tooltip
		// when nothing general blocks.
		canEndPhase = base.TestCanEndPhase(actor);
		if (canEndPhase) {
			if (actor == ww2t.scenario.defender) {
				tooltipEndPhase = Tooltip.TOOLTIP_ACTIVE_PLAYER;
				canEndPhase = false;
			}
			else if (actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase) {
				tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
				canEndPhase = false;
			}
		}
		return canEndPhase;
	}

	public override void EndPhaseCommand(string actor) {
		if (TestCanEndPhase(actor)) {
			// Set before EndPhase runs, so a repeated End Phase from the attacker is refused while
			// this flag stays true.
			ww2t.scenario.attackerHasEndedPhase = true;
			vM.Log("Phase ended for player " + actor);
			vM.Display("DisableButton", "End Phase");
			EndPhase();
		}
		else {
			vM.Log(tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}

	public override void Refresh() {
		// The phase menu is shown first so base.Refresh can replace it with a blocking event's
		// menu.
		vM.Display("EnableScenarioAdvanceMenu", ww2t.guiActor);
		base.Refresh();
	}
}
