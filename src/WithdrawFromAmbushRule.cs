/*
 * Lets the side with ambush status in a close combat pull its units into an adjacent Location.
 * Test needs two selected Locations, one of them a close combat site. It checks ambush status,
 * that the target holds no enemy units, adjacency, and that no withdrawing unit is pinned.
 * Command_WithdrawFromAmbush moves each unit, frees both sides from melee and removes the close
 * combat.
 */
using System.Collections.Generic;
using UnityEngine;

public class WithdrawFromAmbushRule : AbstractPhaseRule
{

	/// <summary>
	/// The highest movement cost paid by any unit in the last withdrawal; 0 if no unit moved.
	/// </summary>
	public float mfCost;
	private float terrainEntranceCost;
	private Location targetLocation;
	private CloseCombatAttack ccA;
	
	
	public WithdrawFromAmbushRule (Phase phase_) : base (phase_)
	{
		priority = 100;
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
			vM.Display("EnableButton", "Withdraw from Ambush");
			tooltip = "Withdraw immediately into ADJACENT location";
		} else {
			vM.Display("DisableButton", "Withdraw from Ambush");
		}
		return test;
	}

	// Test to Trigger the rule
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		if(canDo && ww2t.selection.GetLocations(actor).Count != 2)
		{
			tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_SELECTION;
			canDo = false;
		}
		if(canDo)
		{
			ccA = null;
			// Either selected Location may be the close combat one. If both are, the first wins
			// and the second becomes the target.
			if ( ww2t.scenario.IsCloseCombatAttackLocation(ww2t.selection.GetLocations(actor)[0]))
			{
				ccA = ww2t.scenario.GetCloseCombatAttack(ww2t.selection.GetLocations(actor)[0]);
				targetLocation = ww2t.selection.GetLocations(actor)[1];
			} else if ( ww2t.scenario.IsCloseCombatAttackLocation(ww2t.selection.GetLocations(actor)[1]))
			{
				ccA = ww2t.scenario.GetCloseCombatAttack(ww2t.selection.GetLocations(actor)[1]);
				targetLocation = ww2t.selection.GetLocations(actor)[0];
			}
			if (ccA == null)
			{
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_LOCATION;
				canDo = false;
			} else if(ccA.sideWithAmbushStatus != actor)
			{
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_AMBUSH;
				canDo = false;
			}
		}
		if (canDo)
		{
			List<Unit> units = targetLocation.GetUnits( actor == ww2t.scenario.attacker ? ww2t.scenario.defender: ww2t.scenario.attacker );
			if (units.Count > 0)
			{
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_ENEMY;
				canDo = false;
			}
		}
		if (canDo)
		{
			// The cost of entering the target from the close combat Location. It is computed
			// before adjacency is checked but is used only once every check passes.
			terrainEntranceCost = ww2t.terrainChart.GetMF(ccA.location, targetLocation);
			if (! ccA.location.IsADJACENT(targetLocation))
			{
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_ADJACENT;
				canDo = false;
			}
		}
		if (canDo)
		{
			// No withdrawing unit may be pinned.
			foreach (Unit u in ccA.GetUnits(actor))
			{
				if (u.isPinned)
				{
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_PINNED;
					canDo = false;
					break;
				}
			}
		}
		
		return canDo;
	}
	
	// There is no detailed explanation of this rule. Rule approach is used.
	public void Command_WithdrawFromAmbush (string actor)
	{
		if (Test(actor))
		{
			mfCost = 0f;
			float u_mfCost = 0f;
			foreach (Unit u in ccA.GetUnits(actor))
			{
				StackingLimit stackingLimit = targetLocation.stackingLimit;
				float stackingPenalty = stackingLimit.SimulateAddCounter(u);
				// Each unit pays the shared entrance cost plus its own stacking penalty, and a
				// total of 4 or more exhausts it. Example: entrance 2 plus penalty 2 gives 4, so
				// the unit is exhausted.
				u_mfCost = terrainEntranceCost + stackingPenalty;
				if (u_mfCost >= 4f)
				{
					u.Exhaust();
				}
				u.mustCC = false;
				u.isInMelee = false;
				u.Move(u_mfCost, targetLocation);
				mfCost = Mathf.Max(u_mfCost, mfCost);
			}
			// The enemy units left behind are also freed from melee and close combat, so neither
			// side is still bound to fight.
			foreach (Unit u in ccA.GetUnits(actor == ww2t.scenario.attacker ? ww2t.scenario.defender: ww2t.scenario.attacker))
			{
				u.mustCC = false;
				u.isInMelee = false;
				u.Refresh();
			}
			ww2t.inspection.InspectPlayerCountersNew(targetLocation.hex);
			ww2t.selection.DeselectAllLocations(actor);
			// The attack is marked resolved before it is removed from the scenario.
			ccA.isResolved = true;
			ww2t.scenario.RemoveCloseCombatAttack(ccA);
			ViewEvent ve = new ViewEvent();
			ve.AddLocation(targetLocation);
			ve.AddLine();
			ve.AddValue("Withdraw from Ambush", UnityEngine.Color.black);
			ve.AddValue(ww2t.scenario.GetNationalityBySide(actor), UnityEngine.Color.blue);
			ve.AddLine();
			ve.AddValue("To hex " + targetLocation.hex.x + "," + targetLocation.hex.y, UnityEngine.Color.black);
			vM.Display("ShowEvent", ve);
			vM.Log("Units withdrawn from Close Combat");
			phase.Test_UI(ww2t.guiActor);
		} else {
			// Not Authorized
			Log();
		}
	}

	public void Command_AskCanWithdrawFromAmbush (string actor, string item)
	{
		ShowTooltip(actor, item);
	}
}
