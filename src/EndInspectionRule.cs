/*
 * Ends one side's inspection of the scenario order of battle and passes control on. When the side
 * that sets up first finishes, the same inspection is queued for the other side. When the second
 * side finishes, every unit of both sides is hidden, passed through GrantUnitMF and refreshed, and
 * a setup event is queued for the other side. The stored event is freed before the next one is
 * queued.
 */
using UnityEngine;

public class EndInspectionRule : AbstractPhaseRule {

	private WW2TInspectScenarioOBEvent inspectScenarioEvent;

	public EndInspectionRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		priority = 160;
		// The event passed in must be a WW2TInspectScenarioOBEvent, or the cast throws.
		inspectScenarioEvent = (WW2TInspectScenarioOBEvent)ww2tEvent_;
	}

	public override bool Test_UI(string actor) {
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display("EnableButton", "End Inspection");
			tooltip = "End Inspection";
		} else {
			vM.Display("DisableButton", "End Inspection");
		}
		return canDo;
	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);
		return canDo;
	}

	public override bool IsAnyEventBlocking() {
		// necessary to prevent infinite loops of WW2TInspectScenarioOBEvent
		if (ww2t.scenarioPlayer.GetBlockingEvent() == inspectScenarioEvent) {
			return false;
		}
		// Any other blocking event, or none, blocks this rule; the base check is not consulted.
		return true;
	}

	public void Command_EndInspection(string actor) {
		if (Test(actor)) {
			// notify player of inspection end
			ViewEvent viewEvent = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());
			viewEvent.AddLine();
			viewEvent.AddValue("Inspection finished");
			viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(inspectScenarioEvent.bySide));
			viewEvent.AddLine();
			vM.Display("ShowEvent", viewEvent);
			// free event
			inspectScenarioEvent.Free();
			if (actor == ww2t.scenario.setupFirst) {
				// change actor
				ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);
				ww2t.scenario.QueueEvent(new WW2TInspectScenarioOBEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));
			} else {
				// hide all units
				foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.attacker)) {
					unit.Hide();
					MovementPhase.GrantUnitMF(unit, false);
					unit.Refresh();
				}
				foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.defender)) {
					unit.Hide();
					MovementPhase.GrantUnitMF(unit, false);
					unit.Refresh();
				}
				// change actor
				ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);
				ww2t.scenario.QueueEvent(new WW2TSetupUnitsEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));
			}
			ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
		} else {
			Log();
		}
	}

	public void Command_AskCanEndInspection(string actor, string item) {
		ShowTooltip(actor, item);
	}

}
