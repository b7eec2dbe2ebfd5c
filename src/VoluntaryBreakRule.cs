/*
 * Lets a player break their own unbroken Infantry on purpose. Test accepts the selection only if
 * every selected unit is onboard, Infantry and unbroken, and stores them; Command_VoluntaryBreak
 * then breaks each one and refreshes the phase UI.
 */
using System.Collections.Generic;

public class VoluntaryBreakRule : AbstractPhaseRule
{
	private List<Infantry> voluntaryBreakingInfantry;
	
	public VoluntaryBreakRule (Phase phase_) : base (phase_)
	{
		priority = 120;
	}
	
	public override void IsInitialized ()
	{
		base.IsInitialized();
	}
	
	public override bool Test_UI (string actor)
	{
		bool test = Test(actor);
		if (test)
		{
			vM.Display("EnableButton", "Break");
			tooltip = "Voluntary break Unit to allow for Rout";
		} else {
			vM.Display("DisableButton", "Break");
		}
		return test;
	}
	
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0)
		{
			tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT_TO_BREAK;
			canDo = false;
		}
		if (canDo)
		{
			voluntaryBreakingInfantry = new List<Infantry>();
			List<Unit> units = ww2t.selection.GetUnits(actor, actor);
			// A single offboard, broken or non-Infantry unit rejects the whole selection. The
			// partly filled list is then left behind with canDo false.
			foreach(Unit unit in units)
			{
				if (unit.IsOffboard())
				{
					tooltip = Tooltip.TOOLTIP_OFFBOARD;
					canDo = false;
					break;
				}
				if(unit.Is(typeof(Infantry)))
				{
					Infantry inf = (Infantry) unit;
					if(inf.isBroken)
					{
						tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNBROKEN_UNITS;
						canDo = false;
						break;
					} else { 
						voluntaryBreakingInfantry.Add(inf);
					}
				} else {
					tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNBROKEN_UNITS;
					canDo = false;
					break;
				}
			}
		}
		return canDo;
	}
	
	public void Command_VoluntaryBreak (string actor)
	{
		if (Test(actor))
		{
			foreach(Infantry inf in voluntaryBreakingInfantry)
			{
				inf.Break();
			}
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log();
		}
	}

	public void Command_AskCanVoluntaryBreak (string actor, string item)
	{
		ShowTooltip(actor, item);
	}
}
