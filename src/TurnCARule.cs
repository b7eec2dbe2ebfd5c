using System.Collections.Generic;


/// <summary>
/// Turns a support weapon's covered arc, only for the weapon named by the pending set-arc event.
/// </summary>
public class TurnCARule : AbstractPhaseRule
{
	private WW2TSetSWCoveredArcEvent setSWCAEvent;
	
	public TurnCARule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_)
	{
		priority = 160;
		// The cast throws unless the event is a WW2TSetSWCoveredArcEvent.
		setSWCAEvent = (WW2TSetSWCoveredArcEvent) ww2tEvent_;
	}

	public override bool Test_UI (string actor)
	{
		bool test = Test(actor);
		if (test)
		{
			vM.Display("EnableButton", "Turn CA ->");
			vM.Display("EnableButton", "Turn CA <-");
			tooltip = "Turn CA";
		} else {
			vM.Display("DisableButton", "Turn CA ->");
			vM.Display("DisableButton", "Turn CA <-");
		}
		return test;
	}
	
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);

		SupportWeapon supportWeapon = null;
		if (canDo)
		{
			List<SupportWeapon> s = ww2t.selection.GetSupportWeapons(actor, actor);
			foreach (SupportWeapon sw in s)
			{
				if (sw == setSWCAEvent.sw)
				{
					supportWeapon = setSWCAEvent.sw;
					break;
				}
			}
			if(supportWeapon == null)
			{
				tooltip = Tooltip.TOOLTIP_CA_SELECT;
				canDo = false;
			}
		}
		return canDo;
	}

	public override bool IsAnyEventBlocking ()
	{
		// The TurnCA event could be a good event to trigger the Reaction Fire,
		// but at this point ReationFire action ar not fully implemented.
		// I am not sure to understand properly the rule, so better to not allow it.
		if (  ww2t.scenarioPlayer.GetBlockingEvent() == setSWCAEvent)
		{
			return false;
		}
		return true;
	}
	
	public void Command_TurnCA (string actor, string direction)
	{
		if (Test(actor))
		{
			setSWCAEvent.sw.coveredArc.Turn(direction);
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log();
		}
	}

	public void Command_AskCanTurnCA (string actor, string item)
	{
		ShowTooltip(actor, item);
	}
}
