/*
 * Handles the reveal-unit event: the event's revealing actor picks one of its revealable,
 * non-Dummy units, and the event's target unit is then unconcealed. Test stores the chosen unit in
 * unitToReveal. Command_RevealUnit runs Test again, unconceals the target, and shows a view event
 * describing the chosen unit and its weapons. It then frees the event.
 */
using System.Collections.Generic;
using UnityEngine;

public class RevealUnitRule : AbstractPhaseRule {
	private WW2TRevealUnitEvent revealUnitEvent;
	private DRM drm;
	List<Infantry> infantries;
	private Unit unitToReveal;

	// Reveal Unit handling
	public RevealUnitRule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_)
	{
		priority = 160;
		revealUnitEvent = (WW2TRevealUnitEvent) ww2tEvent_;
	}

	public override bool Test_UI(string actor){
		bool result = Test(actor);
		if(result){
			vM.Display("EnableButton", new object[]{"Reveal Unit"});
			tooltip =  "Reveal one of the highlighted Units temporarily to unconceal Enemy units(s)";
		}
		else {
			vM.Display("DisableButton", new object[]{"Reveal Unit"});
		}

		return result;
	}

	public override bool Test(string actor)
	{		
		canDo = base.Test(actor);

		if(canDo && actor != revealUnitEvent.revealingActor){
			tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
			canDo = false;
		}
		// Exactly one unit must be selected, so the loop below only ever checks a single unit.
		if(canDo && ww2t.selection.GetUnits(actor, actor).Count != 1){
			tooltip = Tooltip.TOOLTIP_REVEAL_UNIT_SELECTION;
			canDo = false;
		}

		// Cleared before the checks so that a failed Test never keeps the previous choice.
		unitToReveal = null;
		if(canDo){
			foreach(Unit unit in ww2t.selection.GetUnits(actor, actor)){
				if(!revealUnitEvent.revealableUnits.Contains(unit)){
					tooltip = Tooltip.TOOLTIP_REVEAL_UNIT_SELECTION;
					canDo = false;
					break;
				}
				if(unit.Is(typeof(Dummy))){
					tooltip = Tooltip.TOOLTIP_REVEAL_UNIT_DUMMY;
					canDo = false;
					break;
				}
				unitToReveal = unit;
			}
		}

		return canDo;
	}

	public override bool IsAnyEventBlocking()
	{
		// Blocking is reported in every case except when the event this rule was built with is the
		// current blocking event.
		if(ww2t.scenarioPlayer.GetBlockingEvent() == revealUnitEvent){
			return false;
		}
		else{
			return true;
		}
	}


	public void Command_RevealUnit(string actor){
		if (Test(actor)) {
			revealUnitEvent.unitToUnconceal.Unconceal();
			revealUnitEvent.unitToUnconceal.Refresh();
			ViewEvent viewEvent = new ViewEvent(unitToReveal.location);
			viewEvent.AddLine();
			viewEvent.AddValue("Unit revealed temp.");
			viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();
			viewEvent.AddValue("Location #" + unitToReveal.location.id);
			viewEvent.AddLine();
			// info stays empty for a unit that is neither a Leader nor an MMC, and an empty value
			// line is still added.
			string info = string.Empty;
			if(unitToReveal.Is(typeof(Leader))){
				Leader leader = (Leader) unitToReveal;
				info =info + "Leader #" + leader.id + " " + leader.morale + " " + leader.GetLeadershipDRM();
			}
			else if(unitToReveal.Is(typeof(MMC))){
				MMC mmc = (MMC) unitToReveal;
				info =info + "MMC #" + mmc.id + " Class " + mmc.clazz + " " + mmc.fp + "-" + mmc.range+ "-" + mmc.morale;
			} 

			viewEvent.AddValue(info);
			// Each carried weapon gets its own line with its id, type, GetFP and GetRange values.
			if(unitToReveal.Is(typeof(Infantry))){
				Infantry infantry = (Infantry) unitToReveal;
				if(infantry.supportWeapons.Count > 0){
					foreach(SupportWeapon sw in infantry.supportWeapons){
						viewEvent.AddLine();
						viewEvent.AddValue("SW #" + sw.id + " " + sw.GetType() + " " +sw.GetFP() + "-" + sw.GetRange());
					}
				}
			} 
			vM.Display("ShowEvent", new object[]{viewEvent});
			// The event is freed only after a successful reveal; a failed Test only logs.
			revealUnitEvent.Free();
		}
		else{
			Log();
		}
	}

	public void Command_AskCanRevealUnit(string actor, string item) {
		ShowTooltip(actor, item);
	}
}
