/*
 * Runs the Rally Phase. It registers its rally, support-weapon, deploy, recombine and setup rules
 * with ww2t, and starts with the attacker active and empty per-phase attempt records. It moves to
 * the next phase once both sides have ended, and on ending it clears desperation morale and the
 * attacker's field promotion.
 */
using UnityEngine;

public class RallyPhase : AbstractPhase {

	public RallyPhase() : base() {
		priority = 170;
	}
	
	// init: called when game is saved or loading or is being created (WW2TScenarioLoader). 
	public override void IsInitialized () {
		base.IsInitialized ();

		// Each rule receives this phase, so its base Test refuses it whenever another phase is
		// current.
		rules.Add(new RallyRule(this));
		rules.Add(new SelfRallyRule(this));
		rules.Add(new TransferSWRule(this));
		rules.Add(new RecoverSWRule(this));
		rules.Add(new RepairSWRule(this));
		rules.Add(new DeploySquadRule(this));
		rules.Add(new RecombineHalfSquadRule(this));
		rules.Add(new SetupUnitRule(this, null));
		rules.Add(new SetupAssignSWRule(this, null));

		foreach (Rule rule in rules) {
			ww2t.Add(rule);
		}
	}

	public override void StartPhase() { 
		ww2t.scenario.actor = ww2t.scenario.attacker;
		// Clearing these records lets every infantry try rally, deploy, recombine, repair and
		// recovery again this phase.
		ww2t.scenario.infantriesAttemptedRally.Clear();
		ww2t.scenario.infantriesAttemptedDeploy.Clear();
		ww2t.scenario.infantriesAttemptedRecombine.Clear();
		ww2t.scenario.infantrySWRepairAttempts.Clear();
		ww2t.scenario.infantryRecoveryAttempts.Clear();
		ww2t.scenario.ResetFireGroups();

		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		
		vM.Log ("Rally Phase started");
	}

	// ends the phase and sends call to next phase
	public override void EndPhase() {
		// Only infantry with desperation morale set are changed and refreshed.
		foreach (Counter counter in ww2t.scenario.counters) {
			if (counter.Is (typeof(Infantry))) {
				Infantry infantry = (Infantry)counter;
				// desperation
				if (infantry.isDesperationMorale) {
					infantry.isDesperationMorale = false;
					infantry.Refresh();
				}
			}
		}

		// remove field promotion
		ww2t.scenario.attackerFieldPromotionMMC = Counter.NONE;

		vM.Log ("Rally Phase ended");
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
			// A side that has already ended cannot end the phase a second time.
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

			// If the attacker ends first, play passes to the defender. If the defender ends first,
			// the attacker keeps acting and only the menu is refreshed.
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
		// The rally menu is enabled for the GUI side before the base refresh.
		vM.Display ("EnableScenarioRallyMenu", new object[] { ww2t.guiActor });
		base.Refresh ();
	}
}
