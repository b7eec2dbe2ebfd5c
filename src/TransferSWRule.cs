/*
 * Moves one support weapon between two Infantry units in the same Location. Test checks the
 * selection and stores the two infantry and the single weapon; Command_TransferSW re-runs Test and
 * gives the weapon to whichever of the two does not carry it.
 */
using System;
using System.Collections.Generic;

public class TransferSWRule : AbstractPhaseRule
{
	private List<SupportWeapon> transferedSWs;
	private List<Infantry> transferingInfantries;
	
	public TransferSWRule (Phase phase_) : base (phase_)
	{
		priority = 180;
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
			vM.Display("EnableButton", "Transfer Support Weapon");
			tooltip = "Transfer SW between the units";
		} else {
			vM.Display("DisableButton", "Transfer Support Weapon");
		}
		return test;
	}
	
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
		{
			tooltip = Tooltip.TOOLTIP_TRANSFER_SW_SELECT;
			canDo = false;
		}
		if(canDo)
		{
			List<PlayerCounter> pcs = ww2t.selection.GetPlayerCounters(actor, actor);
			transferedSWs = new List<SupportWeapon>();
			transferingInfantries = new List<Infantry>();
			Location location = null;
			foreach (PlayerCounter pc in pcs)
			{
				if (pc.IsOffboard())
				{
					tooltip = Tooltip.TOOLTIP_OFFBOARD;
					canDo = false;
					break;
				}
				// Selected counters that are not Infantry, such as the weapon itself, are only
				// checked for being offboard.
				if (pc.Is(typeof(Infantry)))
				{
					Infantry inf = (Infantry) pc;
					if(!inf.IsInGoodOrder() || inf.isPinned)
					{
						tooltip = Tooltip.TOOLTIP_TRANSFER_SW_GOOD_ORDER;
						canDo = false;
						break;
					} else {
						transferingInfantries.Add(inf);
						// The first infantry sets the Location; any later one somewhere else
						// rejects the whole selection.
						if(location == null)
						{
							location = inf.location;
						} else if(location != inf.location)
						{
							tooltip = Tooltip.TOOLTIP_TRANSFER_SW_SAME_LOCATION;
							canDo = false;
							break;
						}
						foreach(SupportWeapon sw in inf.supportWeapons)
						{
							// A weapon counts only if it is both selected and carried by one of
							// the selected infantry.
							if (pcs.Contains(sw))
							{
								transferedSWs.Add(sw);
							}
						}
					}
				}
			}
			if(canDo)
			{
				// Example: two squads in one Location, one carrying a selected MG, pass. A third
				// squad or a second selected weapon fails.
				if(transferingInfantries.Count != 2 || transferedSWs.Count != 1)
				{
					tooltip = Tooltip.TOOLTIP_TRANSFER_SW_TWO_UNITS;
					canDo = false;
				}
			}
			
		}
		return canDo;
	}
	
	public void Command_TransferSW (string actor)
	{
		if (Test(actor))
		{
			foreach(SupportWeapon sw in transferedSWs)
			{
				foreach(Infantry inf in transferingInfantries)
				{
					// The weapon goes to the first listed infantry that does not already carry it,
					// so with two infantry it lands on the other one.
					if(!inf.supportWeapons.Contains(sw))
					{
						sw.TransferFromInfantryToInfantry(inf);
						break;
					}
				}
			}
			vM.Log("SW has been transfered");
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log();
		}
	}
	
	public void Command_AskCanTransferSW (string actor, string item)
	{
		ShowTooltip(actor, item);
	}
}
