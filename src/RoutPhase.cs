/*
 * Runs the Rout Phase. It registers the voluntary break, low crawl and rout rules and resets every
 * unit's movement at the start. At the end it eliminates units that still had to rout and clears
 * rout state before moving to the next phase. Ending works as in the other phases: each side ends
 * once, and the attacker ending first hands play to the defender.
 */
using UnityEngine;

public class RoutPhase : AbstractPhase {
	/// <summary>
	/// Kept so that EndPhase can clear the rout paths.
	/// </summary>
	private RoutRule routRule;

	public RoutPhase() : base() {
		priority = 120;
	}
	
	// init: called when game is saved or loading or is being created (WW2TScenarioLoader). 
	public override void IsInitialized () {
		base.IsInitialized ();

		rules.Add(new VoluntaryBreakRule(this));
		LowCrawlRule lowCrawlRule = new LowCrawlRule(this);
		rules.Add(lowCrawlRule);
		// The rout rule receives the low crawl rule instance registered in this phase.
		routRule = new RoutRule(this, lowCrawlRule);
		rules.Add(routRule);

		foreach (Rule rule in rules) {
			ww2t.Add(rule);
		}
	}

	public override void StartPhase() { 
		ww2t.scenario.actor = ww2t.scenario.attacker;
		foreach (Counter counter in ww2t.scenario.counters) {
			if ( counter.Is(typeof(Unit)) ) {
				Unit unit = (Unit)counter;
				unit.ResetMovement();
			}
		}

		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		
		vM.Log ("Rout Phase started");
	}

	// ends the phase and sends call to next phase
	public override void EndPhase() {
		// The loop runs over a snapshot array, so it is unaffected if eliminating a unit changes
		// the counters list.
		foreach (Counter counter in ww2t.scenario.counters.ToArray()) {
			if ( counter.Is(typeof(Unit)) ) {
				Unit unit = (Unit)counter;
				// A unit still flagged mustRout at the end of the phase is shown as eliminated in
				// its location and then killed.
				if (unit.mustRout ) {
					vM.Log ("Unit #" + unit.id + " failed to Rout");

					ViewEvent viewEvent = new ViewEvent (unit.location);
					viewEvent.AddLine ();
					viewEvent.AddValue ("Unit #"+unit.id+" failed to Rout", Color.red);
					viewEvent.AddLine ();
					viewEvent.AddValue ("Eliminated in Location #" + unit.location.id);
					vM.Display ("ShowEvent", new object[] { viewEvent });
					unit.KillInAction();
				} else if (unit.canRout || unit.hasLowCrawled) {
					unit.canRout = false;
					if (!unit.isKIA && unit.mfSpent > 0) {
						unit.ResetMovement ();
					}
					unit.Refresh ();
				}
			}
		}
		// Rout paths and moving stacks are cleared before the next phase starts.
		routRule.ClearPaths();
		ww2t.scenario.ResetMovingStacks ();
		vM.Log ("Rout Phase ended");
		ww2t.scenarioPlayer.NextPhase();
	}

	// populates the active phase GUI menu
	public override void Test_UI(string actor) {
		base.Test_UI (actor);
		// attacker only phase
		if (actor == ww2t.guiActor) {
			foreach (Rule rule in rules) {
				rule.Test_UI (actor);
			}
		}
	}

	// can phase be ended?
	public override bool TestCanEndPhase(string actor) {
		canEndPhase = base.TestCanEndPhase(actor);

		if (canEndPhase) {
			if (actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase) {
				tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
				canEndPhase = false;
			}
			else if (actor == ww2t.scenario.defender && ww2t.scenario.defenderHasEndedPhase) {
				tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
				canEndPhase = false;
			}
		}

		return canEndPhase;
	}

	// player clicked on end phase
	public override void EndPhaseCommand(string actor) {
		if (TestCanEndPhase (actor)) {
			// set phase end
			if (actor == ww2t.scenario.attacker) {
				ww2t.scenario.attackerHasEndedPhase = true;
			} else {
				ww2t.scenario.defenderHasEndedPhase = true;
			}

			vM.Log ("Phase ended for player " + actor);
			vM.Display ("DisableButton", new object[] { "End Phase" });

			if (ww2t.scenario.attackerHasEndedPhase && ww2t.scenario.defenderHasEndedPhase) {
				EndPhase (); // both ended, we go on next phase
			} else {
				// attacker ended, we give back hand to defender
				if (ww2t.scenario.attackerHasEndedPhase) {
					ww2t.scenario.PassToOtherPlayer (actor);
					ww2t.scenarioPlayer.Test();
				}
				Test_UI (ww2t.guiActor);
			}
		} else {
			vM.Log (tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}

	public override void Refresh() {
		// The rout menu is enabled for the GUI side before the base refresh.
		vM.Display ("EnableScenarioRoutMenu", new object[] { ww2t.guiActor });
		base.Refresh ();
	}
}
