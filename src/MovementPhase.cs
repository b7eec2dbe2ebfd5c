/*
 * Runs the movement phase, in which only the attacker acts. StartPhase clears attacker exhaustion
 * while remembering it in wasExhausted, so movement factors (MF) are granted from fresh values.
 * Each selection command grants base MF through GrantMF and GrantUnitMF, then adjusts the road
 * bonus, and only while this is the current phase. The leader bonus and the portage bonus move
 * between live fields and saved fields as the selection changes. EndPhase removes residual
 * firepower and smoke grenade counters, resets attacker movement, places demolition charges that
 * were marked for placing, and drops some covered arcs.
 */
using System.Collections.Generic;
using UnityEngine;
public class MovementPhase : AbstractPhase
{
	public MovementPhase()
	{
		priority = 150;
	}
	
	public override void IsInitialized()
	{
		base.IsInitialized();
		
		rules.Add(new MovementRule(this));
		rules.Add(new MinimumMovementRule(this));
		rules.Add(new AssaultMovementRule(this));
		rules.Add(new BypassRule(this));
		rules.Add(new DoubleTimeRule(this));
		rules.Add(new RecoverSWRule(this));
		rules.Add(new PlaceDCRule(this));
		rules.Add(new DropSWRule(this));
		rules.Add(new SearchRule(this));
		rules.Add(new PlaceSmokeRule(this));
		rules.Add(new DashRule(this));
		
		foreach(Rule rule in rules)
			ww2t.Add(rule);
	}
	
	public override void StartPhase()
	{
		ww2t.scenario.actor = ww2t.scenario.attacker;
		
		foreach(Counter c in ww2t.scenario.counters)
		{
			if(c.Is(typeof(Unit)))
			{
				Unit unit = (Unit)c;
				// Exhaustion is moved into wasExhausted here, so GrantUnitMF gives normal MF.
				// EndPhase later uses wasExhausted to reset the unit.
				if(unit.owner == ww2t.scenario.attacker && unit.isExhausted)
				{
					unit.wasExhausted = true;
					unit.isExhausted = false;
				}
			}
		}
		
		ww2t.scenario.infantryRecoveryAttempts.Clear();
		ww2t.scenario.ResetMovingStacks();
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		
		vM.Log("Movement Phase started");
	}
	
	public override void EndPhase()
	{
		// The list is copied with ToArray because RemoveCounter changes counters during this loop.
		foreach(Counter c in ww2t.scenario.counters.ToArray())
		{
			if(c.Is(typeof(ResidualFirepower)))
			{
				ww2t.scenario.RemoveCounter(c);
			}
			else if(c.Is(typeof(SmokeGrenade)))
			{
				ww2t.scenario.RemoveCounter(c);
			}
			else if(c.Is(typeof(Unit)))
			{
				Unit unit = (Unit)c;
				
				if(unit.owner == ww2t.scenario.attacker)
				{
					bool refresh = false;
					
					// Units that spent MF or were exhausted at the start get ResetMovement. Other
					// attacker units keep their movement state.
					if(unit.mfSpent > 0 || unit.wasExhausted)
					{
						unit.wasExhausted = false;
						unit.ResetMovement();
						refresh = true;
					}
					
					if(unit.Is(typeof(MMC)))
					{
						MMC mmc = (MMC)unit;
						
						if(mmc.hasPlacedSmoke)
						{
							mmc.hasPlacedSmoke = false;
							refresh = true;
						}
					}
					
					if(refresh)
						unit.Refresh();
				}
			}
			else if(c.Is(typeof(SupportWeapon)))
			{
				SupportWeapon sw = (SupportWeapon)c;
				
				if(c.Is(typeof(DemolitionCharge)))
				{
					DemolitionCharge dc = (DemolitionCharge)c;
					
					if(dc.isIntendedToPlace)
					{
						// A charge is placed at placedLocation only if it is held and its holder
						// is neither broken nor pinned. Otherwise the placing intent is just
						// dropped.
						if(dc.isPossessed && !dc.isPossessedByInfantry.isBroken && !dc.isPossessedByInfantry.isPinned)
						{
							dc.isIntendedToPlace = false;
							dc.isOperablyPlaced = true;
							dc.SetLocation(ww2t.map.GetLocationByID(dc.placedLocation));
							dc.DropFromInfantry();
						}
						else
							dc.isIntendedToPlace = false;
					}
				}
				else if(sw.HasCoveredArc())
				{
					if(sw.isPossessed)
					{
						// A pinned holder keeps its weapon's covered arc. A weapon that nobody
						// holds always loses its arc.
						if(!sw.isPossessedByInfantry.isPinned)
							sw.RemoveSWCoveredArc();
					}
					else
						sw.RemoveSWCoveredArc();
				}
			}
		}
		
		ww2t.scenario.ResetMovingStacks();
		vM.Display("ClearLineOfSights", null);
		vM.Log("Movement Phase ended");
		ww2t.scenarioPlayer.NextPhase();
	}
	
	public override void Command_SelectCounter(string actor, string id)
	{
		if(ww2t.scenarioPlayer.GetCurrentPhase() == this)
		{
			// A counter selection can change which units and leaders are selected, so MF is
			// granted again before the road bonus. Hex and location selections below only recheck
			// the road bonus.
			GrantMF(actor);
			GrantMFRoadBonus(actor);
			Test_UI(actor);
		}
	}
	
	public override void Command_SelectHex(string actor, string x_, string y_)
	{
		if(ww2t.scenarioPlayer.GetCurrentPhase() == this)
		{
			GrantMFRoadBonus(actor);
			Test_UI(actor);
		}
	}
	
	public override void Command_SelectHexAdd(string actor, string x_, string y_)
	{
		if(ww2t.scenarioPlayer.GetCurrentPhase() == this)
		{
			GrantMFRoadBonus(actor);
			Test_UI(actor);
		}
	}
	
	public override void Command_SelectLocation(string actor, string id_)
	{
		if(ww2t.scenarioPlayer.GetCurrentPhase() == this)
		{
			GrantMFRoadBonus(actor);
			Test_UI(actor);
		}
	}
	
	public override void Command_SelectPlayerCountersAdd(string actor, string x_, string y_)
	{
		if(ww2t.scenarioPlayer.GetCurrentPhase() == this)
		{
			GrantMF(actor);
			GrantMFRoadBonus(actor);
			Test_UI(actor);
		}
	}
	
	public override void Command_SelectPlayerCountersNew(string actor, string x_, string y_)
	{
		if(ww2t.scenarioPlayer.GetCurrentPhase() == this)
		{
			GrantMF(actor);
			GrantMFRoadBonus(actor);
			Test_UI(actor);
		}
	}
	
	public override void Test_UI(string actor)
	{
		base.Test_UI(actor);
		if(actor == ww2t.guiActor)
		{
			foreach(Rule rule in rules)
				rule.Test_UI(actor);
		}
	}
	
	private void GrantMF(string actor)
	{
		// Only the attacker's own unit selection counts. One leader anywhere in the selection
		// gives every MMC the leader bonus. Each leader with pp 0 can cancel one portage malus
		// point for one MMC. Example: one leader with pp 0 and two squads with malus 1 each. The
		// first squad gets 4 + 2 - 0 = 6 MF and the second gets 4 + 2 - 1 = 5 MF.
		if(actor == ww2t.scenario.attacker && ww2t.selection.GetUnits(actor, actor).Count > 0)
		{
			List<Unit> selection = ww2t.selection.GetUnits(actor, actor);
			bool doesLeaderBonusApply = false;
			int leadersProvidingPPBonus = 0;
			foreach(Unit u in selection)
			{
				if(u.Is(typeof(Leader)))
				{
					doesLeaderBonusApply = true;
					Leader leader = (Leader)u;
					if(leader.pp == 0)
						leadersProvidingPPBonus++;
				}
			}
			foreach(Unit u in selection)
				GrantUnitMF(u, doesLeaderBonusApply, ref leadersProvidingPPBonus);
		}
	}
	
	public static void GrantUnitMF(Unit u, bool doesLeaderBonusApply)
	{
		// With the counter at 0, no portage bonus can be granted, and a unit that has moved gives
		// up any portage bonus it holds.
		int leadersProvidingPPBonus = 0;
		GrantUnitMF(u, doesLeaderBonusApply, ref leadersProvidingPPBonus);
	}
	
	/// <summary>
	/// Sets base movement factors, with no road bonus yet, for units that have not fired, broken or
	/// entered melee. pp is the carried portage load; pp above 2 leaves a leader with 0 movement
	/// factors.
	/// </summary>
	public static void GrantUnitMF(Unit u, bool doesLeaderBonusApply, ref int leadersProvidingPPBonus)
	{
		// Units that prep fired, are bounding firing, are in melee or are broken get no MF change.
		// Those that pass are refreshed even when nothing changed.
		if(!u.hasPrepFired && !u.isBoundingFire && !u.isInMelee && !u.isBroken)
		{
			if(u.Is(typeof(Leader)))
			{
				Leader leader = (Leader)u;
				// A leader's MF is set only before it spends any, so selecting it again mid-move
				// keeps its current MF.
				if(!leader.hasMoveEnded && leader.mfSpent == 0)
				{
					leader.mfRoadBonus = 0;
					if(leader.isWounded)
						leader.mf = 3;
					else if(leader.isExhausted)
						leader.mf = 8;
					else
						leader.mf = 6;
					if(leader.pp > 2)
						leader.mf = 0;
					else
						leader.mf = Mathf.Max(leader.mf - leader.GetPPMFMalus(), 0);
				}
			}
			else if(u.Is(typeof(MMC)))
			{
				MMC mmc = (MMC)u;
				if(!mmc.hasMoveEnded)
				{
					if(mmc.mfSpent == 0)
					{
						mmc.mfRoadBonus = 0;
						if(mmc.isExhausted)
							mmc.mf = 6;
						else
							mmc.mf = 4;
						if(doesLeaderBonusApply)
						{
							mmc.mfLeaderBonus = 2;
							mmc.mf += mmc.mfLeaderBonus;
						}
						else
							mmc.mfLeaderBonus = 0;
						// The portage bonus uses up one leader from the shared counter. The result
						// is floored at 0 so a heavy load never gives negative MF.
						float ppMF = mmc.GetPPMFMalus();
						if(ppMF > 0 && leadersProvidingPPBonus > 0)
						{
							mmc.mfLeaderPPBonus = 1;
							ppMF--;
							leadersProvidingPPBonus--;
						}
						else
							mmc.mfLeaderPPBonus = 0;
						mmc.mf = Mathf.Max(mmc.mf - ppMF, 0);
					}
					else
					{
						// After moving, the bonuses are not recomputed. They are moved into saved
						// fields when the leader or portage bonus is lost, and restored when it
						// returns. Example: a squad at 6 MF (4 + 2) is selected without its
						// leader, so it saves 2 and drops to 4. Selected with the leader again, it
						// goes back to 6.
						if(doesLeaderBonusApply)
						{
							if(mmc.mfLeaderBonusSaved > 0)
							{
								mmc.mfLeaderBonus = mmc.mfLeaderBonusSaved;
								mmc.mf += mmc.mfLeaderBonus;
								mmc.mfLeaderBonusSaved = 0;
							}
						}
						else
						{
							mmc.mfLeaderBonusSaved = mmc.mfLeaderBonus;
							mmc.mf -= mmc.mfLeaderBonus;
							mmc.mfLeaderBonus = 0;
						}
						if(leadersProvidingPPBonus > 0)
						{
							if(mmc.mfLeaderPPBonusSaved > 0)
							{
								mmc.mfLeaderPPBonus = mmc.mfLeaderPPBonusSaved;
								mmc.mf += mmc.mfLeaderPPBonus;
								mmc.mfLeaderPPBonusSaved = 0;
								leadersProvidingPPBonus--;
							}
							else if(mmc.mfLeaderPPBonus > 0)
								leadersProvidingPPBonus--;
						}
						else if(mmc.mfLeaderPPBonus > 0)
						{
							mmc.mfLeaderPPBonusSaved = mmc.mfLeaderPPBonus;
							mmc.mf -= mmc.mfLeaderPPBonus;
							mmc.mfLeaderPPBonus = 0;
						}
					}
				}
			}
			else if(u.Is(typeof(Dummy)))
			{
				Dummy dummy = (Dummy)u;
				if(!dummy.hasMoveEnded && dummy.mfSpent == 0)
					dummy.mf = 6;
			}
			u.Refresh();
		}
	}
	
	/// <summary>
	/// Gives a one-time +1 MF to infantry that is on road terrain, whose selected hex is also road,
	/// and which has not yet gained or spent the bonus. Every hexside it has passed must be road,
	/// meaning the overall count equals the road count. If the unit leaves the road before spending
	/// the bonus, the bonus is taken back.
	/// </summary>
	private void GrantMFRoadBonus(string actor)
	{
		if(actor == ww2t.scenario.attacker && ww2t.selection.GetPlayerCounters(actor, actor).Count > 0)
		{
			List<PlayerCounter> playerCounterSelection = ww2t.selection.GetPlayerCounters(actor, actor);
			foreach(PlayerCounter pc in playerCounterSelection)
			{
				if(pc.Is(typeof(Infantry)))
				{
					Infantry inf = (Infantry)pc;
					if(!inf.hasPrepFired && !inf.isBoundingFire && !inf.isInMelee && !inf.isBroken)
					{
						bool lostRoadBonus = false;
						if(inf.location.terrain.Is(typeof(Road)))
						{
							if(ww2t.selection.GetAttackerHex() != null && ww2t.selection.GetAttackerHex().GetTerrain().Is(typeof(Road)))
							{
								if(inf.mfRoadBonusSpent == 0 && inf.mfRoadBonus == 0)
								{
									if(inf.HexSidesPassed() == 0 || inf.HexSidesPassed() == inf.HexSidesPassed(Terrain2D.ID_ROAD))
									{
										inf.mfRoadBonus = 1;
										inf.mf += inf.mfRoadBonus;
										pc.Refresh();
									}
								}
							}
							else
								lostRoadBonus = true;
						}
						else
							lostRoadBonus = true;
						// Only a bonus that has not been spent is taken back. Once spent, it stays
						// counted.
						if(lostRoadBonus && inf.mfRoadBonusSpent == 0 && inf.mfRoadBonus == 1)
						{
							inf.mf -= inf.mfRoadBonus;
							inf.mfRoadBonus = 0;
							pc.Refresh();
						}
					}
				}
			}
		}
	}
	
	public override bool TestCanEndPhase(string actor)
	{
		canEndPhase = base.TestCanEndPhase(actor);
		if(canEndPhase)
		{
			if(actor == ww2t.scenario.defender)
			{
				tooltipEndPhase = Tooltip.TOOLTIP_ACTIVE_PLAYER;
				canEndPhase = false;
			}
			else if(actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase)
			{
				tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
				canEndPhase = false;
			}
		}
		// Even the attacker cannot end the phase while any bypass moving stack is unfinished.
		if(canEndPhase)
		{
			MovingStack stack = ww2t.scenario.GetLastUnfinishedBypassStack();
			if(stack != null)
			{
				tooltipEndPhase = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
				canEndPhase = false;
			}
		}
		
		return canEndPhase;
	}
	
	public override void EndPhaseCommand(string actor)
	{
		if(TestCanEndPhase(actor))
		{
			if(actor == ww2t.scenario.attacker)
				ww2t.scenario.attackerHasEndedPhase = true;
			else
				ww2t.scenario.defenderHasEndedPhase = true;
			vM.Log("Phase ended for player " + actor);
			vM.Display("DisableButton", new System.Object[]{"End Phase"});
			// Only the attacker's flag is checked, because only the attacker passes
			// TestCanEndPhase in this phase.
			if(ww2t.scenario.attackerHasEndedPhase)
			{
				EndPhase();
			}
			else
				Test_UI(ww2t.guiActor);
		}
		else
		{
			vM.Log(tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}
	
	public override void Refresh()
	{
		vM.Display("EnableScenarioMovementMenu", new System.Object[]{ww2t.guiActor});
		
		base.Refresh();
	}
}
