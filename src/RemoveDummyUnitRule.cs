/*
 * Lets a player take Dummy counters off the map while the setup-units event is the blocking event,
 * and each one removed gives back one concealment point to its setup area. Test checks the
 * selection and fills the dummies list. Command_RemoveDummyUnit runs Test again and then reads
 * that list.
 */
using System.Collections.Generic;

public class RemoveDummyUnitRule : AbstractPhaseRule {
	private WW2TSetupUnitsEvent setupUnitsEvent;

	// Temps for performance
	private List<Dummy> dummies;

	public RemoveDummyUnitRule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_)
	{
		priority = 160;
		setupUnitsEvent = (WW2TSetupUnitsEvent) ww2tEvent_;
	}

	public static string REMOVE_DUMMY ="RemoveDummyUnit";

	public override bool Test_UI(string actor){
		bool result = Test(actor);
		if(result){
			vM.Display("EnableButton", new object[]{"Remove Dummy Unit"});
			tooltip = "Remove selected Dummy Unit(s) to regain 1 Concealment Point each";
		}
		else {
			vM.Display("DisableButton", new object[]{"Remove Dummy Unit"});
		}

		return result;
	}

	public override bool Test(string actor)
	{		
		canDo =  base.Test(actor);

		if(canDo && ww2t.selection.GetUnits(actor, actor).Count == 0){
			tooltip = Tooltip.TOOLTIP_SETUP_DUMMY_SELECT;
			canDo = false;
		}

		if(canDo){
			// Rebuilt on each pass that gets this far. The command uses it only when every
			// selected unit is a Dummy.
			dummies = new List<Dummy>();
			// A single non-Dummy in the selection rejects the whole request, even though earlier
			// Dummies were already added to the list.
			foreach(Unit unit in ww2t.selection.GetUnits(actor, actor)){
				if(unit.Is(typeof(Dummy))){
					dummies.Add((Dummy)unit);
				}
				else{
					tooltip = Tooltip.TOOLTIP_SETUP_DUMMY_SELECT;
					canDo = false;
					break;
				}
			}
		}

		return canDo;
	}

	public override bool IsAnyEventBlocking()
	{
		// No block is reported only when the current blocking event is the setup-units event
		// passed to the constructor. Any other event counts as blocking.
		if(ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent){
			return false;
		}
		else{
			return true;
		}
	}

	public void Command_RemoveDummyUnit(string actor){
		if (Test(actor)) {
			foreach(Dummy dummy in dummies){
				// Each Dummy credits its own setup area, so removing three Dummies from one area
				// returns three points to it.
				dummy.setupCondition.setupArea.concealmentPoints += 1;
				dummy.setupCondition.setupArea.Refresh();
				ww2t.scenario.RemoveCounter(dummy);
			}
			ww2t.inspection.Refresh();
			ww2t.selection.DeselectAllPlayerCounters(actor); // can't accept as no selection any more
			if(actor == ww2t.guiActor){
				phase.Test_UI(ww2t.guiActor);
			}
		}
		else{
			Log();
		}
	}

	public void Command_AskCanRemoveDummyUnit(string actor, string item) {
		ShowTooltip(actor, item);
	}
}
