/*
 * Resolves a sniper attack for a WW2TSniperEvent. A two-die roll moves the acting side's Sniper,
 * and if the new hex has no enemy units the Sniper jumps to the nearest hex holding enemy units or
 * snipers. If the final hex holds enemy counters, one Location there and one counter in it are
 * picked at random, and the event's dr chooses between kill or break and wound or pin. The result
 * is shown as a ViewEvent and a blocking sniper check is queued after this event; the sniper event
 * is freed whether or not an attack happened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TargetSniperRule : AbstractPhaseRule
{
	/// <summary>
	/// The same object as ww2tEvent, held under its concrete type so againstSide, dr and
	/// previousActor can be read.
	/// </summary>
	private WW2TSniperEvent sniperEvent;

	public TargetSniperRule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_)
	{
		priority = 160;
		ww2tEvent = ww2tEvent_;
		// The cast throws InvalidCastException unless the event passed in is a WW2TSniperEvent.
		sniperEvent = (WW2TSniperEvent) ww2tEvent_;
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
			vM.Display("EnableButton", "Target Sniper");
			tooltip = "Target Sniper";
		} else {
			vM.Display("DisableButton", "Target Sniper");
		}
		return test;
	}
	// Test to Trigger the rule
	public override bool Test(string actor)
	{		
		canDo = base.Test(actor);
		return canDo;
	}
	public void Command_TargetSniper (string actor)
	{
		if (Test(actor))
		{
			Sniper sniper = ww2t.scenario.GetSniper(actor);
			// The first die picks the direction and the second the farthest distance tried.
			// Example: a roll of 4 and 3 uses CUBE_DIRECTIONS[3] and tries 3, then 2, then 1 hexes
			// out.
			DiceRoll drTargetHex = ww2t.dice.Roll(2);
			int direction = drTargetHex.result[0] - 1;
			int distance = drTargetHex.result[1];
			int distanceTraveled = 0;
			Hex newTargetHex = null;
			// Counting down means the farthest on-map hex along that direction wins. Setting
			// distance to 0 ends the loop at the first hit, and distanceTraveled stays 0 if no
			// step lands on the map.
			for (; distance > 0; distance--)
			{
				HexCubeCoord directionVector = HexCubeCoord.SCALE(HexCubeCoord.CUBE_DIRECTIONS[direction], distance);
				newTargetHex = ww2t.map.GetHexByCubeCoord(HexCubeCoord.ADD(sniper.hex.cubeCoord, directionVector));
				if (newTargetHex != null)
				{
					distanceTraveled = distance;
					distance = 0;
				}
			}
			// If every step fell off the map, the Sniper stays in its own hex.
			if (newTargetHex == null)
			{
				newTargetHex = sniper.hex;
			}
			vM.Log("Sniper moved " + distanceTraveled + " hexes in direction " + (direction + 1) + " according to Target Hex DR to " + newTargetHex.x + "," + newTargetHex.y);
			// This emptiness check counts units only, while the search below and the attack test
			// further down also count snipers.
			if (newTargetHex.GetUnits(sniperEvent.againstSide).Count == 0)
			{
				vM.Log("Target Hex is void of enemy Units, search for closest enemy occupied Hex");
				Hex closestHexWithEnemyEligible = DetermineClosestHexWithEligibleEnemyUnitOrSniper(newTargetHex, sniperEvent.againstSide);
				if (closestHexWithEnemyEligible == null)
				{
					vM.Log("No enemy on map or Sniper not moving. Sniper cannot find target");
				} else {
					newTargetHex = closestHexWithEnemyEligible;
					vM.Log("Sniper moved to Hex " + newTargetHex.x + "," + newTargetHex.y);
				}
			}
			sniper.SetLocation(newTargetHex.GetLocation());
			bool autoPin = false;
			if (newTargetHex.GetUnitsOrSnipers(sniperEvent.againstSide).Count > 0)
			{
				ViewEvent ve = new ViewEvent(sniper.location);
				ve.AddLine();
				ve.AddValue("Sniper Attack Result", Color.red);
				ve.AddValue(ww2t.scenario.GetNationalityBySide(sniper.owner), Color.blue);
				ve.AddLine();
				List<PlayerCounter> enemyPCs = newTargetHex.GetUnitsOrSnipers(sniperEvent.againstSide);
				// Only distinct Locations are kept, so a Location with many counters is no more
				// likely to be picked than one with a single counter.
				List<Location> enemyPCOnLocations = new List<Location>();
				foreach (PlayerCounter enemyPCOnHex in enemyPCs)
				{
					if (!enemyPCOnLocations.Contains(enemyPCOnHex.location))
					{
						enemyPCOnLocations.Add(enemyPCOnHex.location);
					}
				}
				// Unity's integer Random.Range excludes its upper bound, so the index runs from 0
				// to Count-1. The list is not empty because the enclosing test found at least one
				// counter.
				Location enemyPCTargetLocation = enemyPCOnLocations[ UnityEngine.Random.Range(0, enemyPCOnLocations.Count) ];
				List<PlayerCounter> enemyPCTargets = newTargetHex.GetUnitsAsPlayerCounters(sniperEvent.againstSide, enemyPCTargetLocation);
				Sniper enemySniper = ww2t.scenario.GetSniper(sniperEvent.againstSide);
				// The enemy Sniper is matched by hex, not by Location. It joins the targets when
				// it is anywhere in the chosen Location's hex and is not already listed.
				if (! enemySniper.IsOffboard() &&  enemySniper.hex == enemyPCTargetLocation.hex &&  !enemyPCTargets.Contains(enemySniper))
				{
					enemyPCTargets.Add(enemySniper);
				}
				PlayerCounter enemyPC = enemyPCTargets [ UnityEngine.Random.Range(0, enemyPCTargets.Count) ];
				// A dr of 1 gives the severe result: an SMC or the enemy Sniper is killed, or an
				// MMC is broken. Any other dr wounds or pins instead. A Dummy is removed in both
				// branches.
				if (sniperEvent.dr == 1)
				{	
					// An enemy SMC is KIA
					if (enemyPC.Is(typeof(SMC)))
					{
						SMC enemySMC = (SMC) enemyPC;
						enemySMC.KillInAction();
						ve.AddValue("SMC #" + enemySMC.id + " Killed In Action");
						
					} else if (enemyPC.Is(typeof(Sniper))) { // An enemy Sniper is KIA
						enemySniper.KillInAction();
						ve.AddValue("Enemy Sniper Killed In Action, SAN -1");
						
					} else if (enemyPC.Is(typeof(MMC))) { // An enemy MMC is broken
						MMC enemyMMC = (MMC) enemyPC;
						enemyMMC.Break();
						ve.AddValue("MMC #" + enemyMMC.id + " broken");
						
					} else if (enemyPC.Is(typeof(Dummy))) { // An enemy Dummy is removed
						Dummy enemyDummy = (Dummy) enemyPC;
						enemyDummy.KillInAction();
						ve.AddValue("Dummy #" + enemyDummy.id + " removed");
					}
					
				} else {
					if (enemyPC.Is(typeof(SMC)))
					{	// An enemy SMC is wounded
						SMC enemySMC = (SMC) enemyPC;
						enemySMC.Wound();
						ve.AddValue("SMC #" + enemySMC.id + " wounded");
						
					} else if (enemyPC.Is(typeof(Sniper))) { // Pin the enemy Sniper
						enemySniper.Pin();
						ve.AddValue("Enemy Sniper pinned for remainder of Player Turn");
						
					} else if (enemyPC.Is(typeof(MMC))) { // An enemy MMC is pinned
						MMC enemyMMC = (MMC) enemyPC;
						enemyMMC.Pin();
						ve.AddValue("MMC #" + enemyMMC.id + " pinned");
						
					} else if (enemyPC.Is(typeof(Dummy))) { // An enemy Dummy is removed
						Dummy enemyDummy = (Dummy) enemyPC;
						enemyDummy.KillInAction();
						ve.AddValue("Dummy #" + enemyDummy.id + " removed");
					}	
				}
				
				// In all case when an unit is attacked in concealment, he looses his status
				if (enemyPC.Is(typeof(Unit)))
				{
					List<Unit> enemyUnits = new List<Unit>();
					enemyUnits.Add((Unit) enemyPC);
					ConcealmentCheck cCh = new ConcealmentCheck(ww2t);
					cCh.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(enemyUnits, false, false);
				}
				// All broken ground units flip two levels into Desperation Morale.
				enemyPC.Refresh();
				ve.AddLine();
				ve.AddValue("All broken Units become DM");
				// This walks every counter in the chosen Location, not only the one that was hit,
				// and moves any broken infantry not yet in Desperation Morale into it.
				foreach (PlayerCounter pc in enemyPCTargets)
				{
					if (pc.Is(typeof(Infantry)))
					{
						Infantry inf = (Infantry)pc;
						if (inf.isBroken && !inf.isDesperationMorale)
						{
							inf.DM();
						} else if (!inf.isTemporarilyImmobilized && !inf.isPinned && inf.IsInGoodOrder() && !inf.hasMoved && !inf.hasFired)
						{
							autoPin = true;
						}
					}
				}
				vM.Display("ShowEvent", ve);
				// The check is tied to the targeted Location and the event's previousActor. It is
				// queued to run after this sniper event.
				ww2t.scenario.QueueEventAfter( 
				                              new WW2TSniperCheckEvent(
					WW2TEvent.BLOCKING,
				sniperEvent.againstSide,
				enemyPCTargetLocation,
				sniperEvent.previousActor)
				                              , sniperEvent);
			} else {
				vM.Log("New Target Hex " + newTargetHex.x + "," + newTargetHex.y + " is void of enemy Units.");
			}
			sniperEvent.Free();
			
		} else {
			Log();
		}
	}	
	/// <summary>
	/// Searches outward ring by ring from h for on-map, non-Offboard hexes that hold otherSide's
	/// units or snipers. maxDistance is the largest gap from h to an edge on either axis. Example:
	/// with dimX 20 and dimY 10, a hex at x 5, y 8 gives max(15, 8) = 15 rings.
	/// </summary>
	private Hex DetermineClosestHexWithEligibleEnemyUnitOrSniper(Hex h, string otherSide)
	{
		int x = Mathf.Max( (ww2t.map.dimX - h.x), h.x);
		int y = Mathf.Max( (ww2t.map.dimY - h.y), h.y);
		int maxDistance = Mathf.Max(x, y);
		List<Hex> ring = new List<Hex>();
		for (int radius = 1; radius <= maxDistance; radius++)
		{
			List<HexCubeCoord> hexCoords = HexCubeCoord.RING(h.cubeCoord, radius);
			foreach (HexCubeCoord hexCoord in hexCoords)
			{
				Hex check_h = ww2t.map.GetHexByCubeCoord(hexCoord);
				if (
					check_h != null
					&& !check_h.GetTerrain().Is(typeof(Offboard))
					 &&  check_h.GetUnitsOrSnipers(otherSide).Count > 0)
				{
					ring.Add(check_h);
					// Pushing radius past maxDistance ends the outer loop after this ring, but the
					// foreach goes on. Every qualifying hex at the closest radius is collected and
					// one is chosen at random. Radius 0, h itself, is never checked.
					radius = maxDistance +1;
				}
			}
		}
		if (ring.Count == 0)
		{
			return null;
		}
		return ring [ UnityEngine.Random.Range(0, ring.Count) ];
	}
	public void Command_AskCanTargetSniper (string actor, string item)
	{
		ShowTooltip(actor, item);
	}
	
}
