/*
 * Runs the setup phase. At the start it grants MF to both sides' units and places a sniper for
 * each side whose SAN is 2 or more. It then makes the side that sets up first active and queues a
 * blocking WW2TInspectScenarioOBEvent for that side. Ending hides setup areas, assigns hex and
 * building control from unit positions, and advances to the next phase. Play passes to the other
 * side only when the first side to set up finishes.
 */
using UnityEngine;


public class SetupPhase : AbstractPhase {
	public SetupPhase() : base() {
		priority = 160;
	}
	
	// init: called when game is saved or loading or is being created (WW2TScenarioLoader). 
	public override void IsInitialized () {
		base.IsInitialized ();

		// No rules are added here; only those already in rules are registered with ww2t.
		foreach (Rule rule in rules) {
			ww2t.Add(rule);
		}
	}

	public override void StartPhase() { 
		foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.attacker)) {
			MovementPhase.GrantUnitMF(unit, false);
		}
		foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.defender)) {
			MovementPhase.GrantUnitMF(unit, false);
		}

		CreateSniperCounters ();

		ww2t.scenario.actor = ww2t.scenario.setupFirst;
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;

		vM.Log ("Setup Phase started");

		// While this event is the blocking one, rules tied to no event or to other events fail
		// their base Test.
		ww2t.scenario.QueueEvent (new WW2TInspectScenarioOBEvent (WW2TEvent.BLOCKING, ww2t.scenario.actor));
	}

	// create Sniper(s) if needed
	private void CreateSniperCounters() {
		// Each side with SAN 2 or more gets one sniper. For example, SAN 1 for the attacker and 3
		// for the defender creates only the defender's sniper.
		if (ww2t.scenario.sanAttacker >= 2) {
			Hex freeHex = GetFirstUnoccupiedHex ();
			Sniper sniper = new Sniper (ww2t.scenario.GetNationalityBySide (ww2t.scenario.attacker), ww2t.scenario.attacker, freeHex);
			ww2t.scenario.AddSniper (sniper);
			sniper.Refresh ();
		}
		if (ww2t.scenario.sanDefender >= 2) {
			Hex freeHex = GetFirstUnoccupiedHex ();
			Sniper sniper = new Sniper (ww2t.scenario.GetNationalityBySide (ww2t.scenario.defender), ww2t.scenario.defender, freeHex);
			ww2t.scenario.AddSniper (sniper);
			sniper.Refresh ();
		}
	}

	/// <summary>
	/// Scans map.hexagons in order, skipping offboard hexes, and returns the first hex with no
	/// player counters, or null if none is free.
	/// </summary>
	private Hex GetFirstUnoccupiedHex()
	{
		Hex eligibleHex = null;
		foreach(Hex hex in ww2t.map.hexagons)
		{
			if (hex.IsOffboard())
				continue;
			if (hex.GetPlayerCounters().Count == 0)
			{
				eligibleHex = hex;
				break;
			}
		}
		return eligibleHex;
	}

	// ends the phase and sends call to next phase
	public override void EndPhase() {
		foreach (Counter counter in ww2t.scenario.counters) {
			if (counter.Is (typeof(SetupArea))) {
				counter.Hide ();
			}
		}

		vM.Log ("Setting up controlled hexes/locations/buildings at Scenario start...");
		// A side counts as offboard when none of its units is onboard, which includes having no
		// units at all.
		bool attackerOffboard = true;
		foreach (Unit unit in ww2t.scenario.GetUnits(Scenario.SCENARIO_ATTACKER)) {
			if (unit.IsOnboard ()) {
				attackerOffboard = false;
				break;
			}
		}
		bool defenderOffboard = true;
		foreach (Unit unit in ww2t.scenario.GetUnits(Scenario.SCENARIO_DEFENDER)) {
			if (unit.IsOnboard ()) {
				defenderOffboard = false;
				break;
			}
		}
		// When exactly one side is wholly offboard, every hex goes to the other side.
		if (attackerOffboard && !defenderOffboard) { // attacker offboard => everything is defender
			foreach (Hex hex in ww2t.map.hexagons) {
				hex.SetControl (Scenario.SCENARIO_DEFENDER);
			}
		}
		else if (defenderOffboard && !attackerOffboard ) { // defender offboard => everything is attacker
			foreach (Hex hex in ww2t.map.hexagons) {
				hex.SetControl (Scenario.SCENARIO_ATTACKER);
			}
		}
		else {
			// Otherwise, each onboard unit claims its hex, and its building too unless an enemy
			// unit is inside. This includes the case where both sides are offboard, in which these
			// loops do nothing.
			foreach (Unit unit in ww2t.scenario.GetUnits(Scenario.SCENARIO_ATTACKER)) {
				if (unit.IsOnboard ()) {
					unit.hex.SetControl (Scenario.SCENARIO_ATTACKER);
					if (unit.location.terrain.Is (typeof(Building))) {
						Building building = (Building)unit.location.terrain;
						if (!building.ContainsEnemyUnit (Scenario.SCENARIO_DEFENDER)) { // no enemy guy here!
							building.SetControl (Scenario.SCENARIO_ATTACKER);
						}
					}
					unit.Refresh ();
				}
			}
			// The defender loop runs last, so a hex holding units of both sides is set to the
			// defender last.
			foreach (Unit unit in ww2t.scenario.GetUnits(Scenario.SCENARIO_DEFENDER)) {
				if (unit.IsOnboard ()) {
					unit.hex.SetControl (Scenario.SCENARIO_DEFENDER);
					if (unit.location.terrain.Is (typeof(Building))) {
						Building building = (Building)unit.location.terrain;
						if (!building.ContainsEnemyUnit (Scenario.SCENARIO_ATTACKER)) { // no enemy guy here!
							building.SetControl (Scenario.SCENARIO_DEFENDER);
						}
					}
					unit.Refresh ();
				}
			}
		}

		vM.Log ("Setup Fire Phase ended");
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

			vM.Log ("Setup finished by " + actor);
			vM.Display ("DisableButton", new object[] { "End Phase" });

			// When both flags are set, the phase ends. Otherwise play passes only once the side
			// that sets up first has ended. For example, if the defender sets up first, the
			// defender ending hands over to the attacker.
			if (ww2t.scenario.attackerHasEndedPhase && ww2t.scenario.defenderHasEndedPhase) {
				EndPhase (); // both ended, we go on next phase
			} else {
				// attacker ended, we give back hand to defender
				if ( (ww2t.scenario.attackerHasEndedPhase && ww2t.scenario.setupFirst == Scenario.SCENARIO_ATTACKER) ||
					(ww2t.scenario.defenderHasEndedPhase && ww2t.scenario.setupFirst == Scenario.SCENARIO_DEFENDER)) {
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
		// The setup menu is enabled for the GUI side before the base refresh.
		vM.Display ("EnableScenarioSetupMenu", new object[] { ww2t.guiActor });
		base.Refresh ();
	}
}
