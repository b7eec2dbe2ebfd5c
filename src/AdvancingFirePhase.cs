/// <summary>
/// Advancing fire phase: only the attacker acts and ends the phase, firing with units that did not
/// prep fire and setting off placed or thrown demolition charges. Its end clears the prep fire and
/// bounding fire marks of the player turn.
/// </summary>
public class AdvancingFirePhase : AbstractPhase {
	public AdvancingFirePhase() : base() {
		priority = 130;
	}

	public override void IsInitialized() {
		base.IsInitialized();

		rules.Add(new AdvancingFireRule(this));
		rules.Add(new ResolvePlacedDCRule(this));
		// No event of its own: the rule runs whenever the phase is current.
		rules.Add(new ThrowDCRule(this, null));

		foreach (Rule rule in rules) {
			ww2t.Add(rule);
		}
	}

	public override void StartPhase() {
		ww2t.scenario.actor = ww2t.scenario.attacker;
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;

		vM.Log("Advancing Fire Phase started");
	}

	public override void EndPhase() {
		// Prep fire and advancing fire marks, and the bounding fire marks of opportunity fire, last
		// until here; no later phase of the player turn tests them.
		foreach (Counter counter in ww2t.scenario.counters) {
			if (counter.Is(typeof(Unit))) {
				Unit unit = (Unit)counter;
				if (unit.hasPrepFired || unit.isBoundingFire) {
					unit.hasPrepFired = false;
					unit.isBoundingFire = false;
					unit.Refresh();
				}
			}
			else if (counter.Is(typeof(SupportWeapon))) {
				SupportWeapon sw = (SupportWeapon)counter;
				if (sw.hasPrepFired) {
					sw.hasPrepFired = false;
					sw.Refresh();
				}
				// As after prep fire, a covered arc held by a pinned unit is kept and all other
				// covered arcs are removed.
				if (sw.HasCoveredArc()) {
					if (sw.isPossessed) {
						if (!sw.isPossessedByInfantry.isPinned) {
							sw.RemoveSWCoveredArc();
						}
					}
					else {
						sw.RemoveSWCoveredArc();
					}
				}
			}
		}
		vM.Display("ClearLineOfSights", null);
		vM.Log("Advancing Fire Phase ended");
		ww2t.scenarioPlayer.NextPhase();
	}

	public override void Test_UI(string actor) {
		base.Test_UI(actor);
		if (actor == ww2t.guiActor) {
			foreach (Rule rule in rules) {
				rule.Test_UI(actor);
			}
		}
	}

	public override bool TestCanEndPhase(string actor) {
		canEndPhase = base.TestCanEndPhase(actor);
		if (canEndPhase) {
			// The defender cannot end the attacker's phase.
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
		vM.Display("EnableScenarioAdvancingFireMenu", ww2t.guiActor);
		base.Refresh();
	}
}
