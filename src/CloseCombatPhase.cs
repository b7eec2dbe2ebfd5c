/*
 * Runs the close combat phase, in which both sides act at once. StartPhase clears the scenario's
 * close combat attacks and starts a worker thread for SetupCloseCombatAttacks. That method groups
 * each attacker unit with the defender units in its location and settles ambush for woods and
 * building locations. It hands every change to game objects back through the UnityThreadHelper
 * dispatcher and waits for each one. The phase ends only after all attacks are resolved and both
 * players have sent the end command. EndPhase then clears per-phase unit flags, lets some attacker
 * units regain concealment and moves to the next phase.
 */
using System.Collections.Generic;
using UnityEngine;
public class CloseCombatPhase : AbstractPhase
{
	public CloseCombatPhase()
	{
		priority = 100;
	}
	
	public override void IsInitialized()
	{
		base.IsInitialized();
		
		// Every rule built here is also registered with ww2t in the loop below, so adding a rule
		// here is enough to make it live.
		rules.Add(new CloseCombatRule(this));
		rules.Add(new LockCCSMCRule(this));
		rules.Add(new AssignUnitToCCGroupRule(this));
		rules.Add(new AssignSMCToCCMMCRule(this));
		rules.Add(new SwitchCCAttackModeRule(this));
		rules.Add(new WithdrawFromAmbushRule(this));
		rules.Add(new WithdrawFromMeleeRule(this));
		
		foreach(Rule rule in rules)
			ww2t.Add(rule);
	}
	
	public override void StartPhase()
	{
		// ACTOR_BOTH lets attacker and defender issue commands in the same phase, unlike the fire
		// and movement phases, which name a single side.
		ww2t.scenario.actor = WW2T.ACTOR_BOTH;
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		ww2t.llmcMode = LLMCMode.None;
		
		// Attacks from an earlier phase are cleared before the worker thread rebuilds the list, so
		// SetupCloseCombatAttacks starts from empty.
		ww2t.scenario.ResetCloseCombatAttacks();
		UnityThreadHelper.CreateThread(() => SetupCloseCombatAttacks());
		
		vM.Log("Close Combat Phase started");
	}
	
	public override void EndPhase()
	{
		ww2t.scenario.ResetCloseCombatAttacks();
		
		// This one pass resets per-phase state on every counter. A unit is refreshed at most once,
		// and only if at least one flag actually changed.
		foreach(Counter c in ww2t.scenario.counters)
		{
			if(c.Is(typeof(Unit)))
			{
				bool refresh = false;
				
				Unit unit = (Unit)c;
				
				if(unit.isPinned)
				{
					unit.isPinned = false;
					refresh = true;
				}
				
				if(unit.Is(typeof(Infantry)))
				{
					Infantry inf = (Infantry)unit;
					
					if(inf.supportWeaponsUsed.Count > 0)
					{
						inf.supportWeaponsUsed.Clear();
						refresh = true;
					}
					
					if(inf.hasLostInherentFirepower)
					{
						inf.hasLostInherentFirepower = false;
						refresh = true;
					}
					
					if(inf.isTemporarilyImmobilized)
					{
						inf.isTemporarilyImmobilized = false;
						refresh = true;
					}
					
					// Firing and moving flags are cleared here only for Infantry units, because
					// this check sits inside the Infantry branch.
					if(unit.hasFired)
					{
						unit.hasFired = false;
						refresh = true;
					}
					
					if(unit.hasMoved)
					{
						unit.hasMoved = false;
						refresh = true;
					}
				}
				
				// Only attacker units that are not concealed now are tested, and only those that
				// pass concealmentLossGain.GainsConcealment get concealed.
				if(unit.owner == ww2t.scenario.attacker && (!unit.IsConcealed()
					&& ww2t.scenarioPlayer.concealmentLossGain.GainsConcealment(unit)))
				{
					unit.Conceal();
					refresh = true;
					vM.Log("Unit # " + unit.id + " gains Concealment");
				}
				
				if(refresh)
					unit.Refresh();
			}
			else if(c.Is(typeof(Sniper)))
			{
				Sniper sniper = (Sniper)c;
				if(sniper.isPinned)
				{
					sniper.isPinned = false;
					sniper.Refresh();
				}
			}
		}
		
		vM.Log("Close Combat Phase ended");
		vM.closeCombatInspector.SetActive(false);
		// The inspector is hidden before NextPhase is called, so the next phase starts with it
		// closed.
		ww2t.scenarioPlayer.NextPhase();
	}
	
	/// <summary>
	/// Runs off the main thread. Each AddUnit, ambush roll and the final Test_UI is dispatched and
	/// waited on, so they run one at a time, in loop order.
	/// </summary>
	private void SetupCloseCombatAttacks()
	{
		foreach(Unit attackerUnit in ww2t.scenario.GetUnits(ww2t.scenario.attacker))
		{
			Location loc = attackerUnit.location;
			List<Unit> enemyUnits = loc.GetUnits(ww2t.scenario.defender);
			if(enemyUnits.Count > 0)
			{
				CloseCombatAttack ccA = ww2t.scenario.GetCloseCombatAttack(loc);
				
				// Wait blocks the worker until the unit is added, so the later loop over
				// closeCombatAttacks sees every unit.
				UnityThreadHelper.Dispatcher.Dispatch(() => ccA.AddUnit(attackerUnit)).Wait();
				
				foreach(Unit enemyUnit in enemyUnits)
				{
					UnityThreadHelper.Dispatcher.Dispatch(() => ccA.AddUnit(enemyUnit)).Wait();
				}
			}
		}
		
		foreach(CloseCombatAttack ccA in ww2t.scenario.closeCombatAttacks)
		{
			DRM ambushDRMAttacker = new DRM();
			// LEADERSHIP starts at 99 as a marker value. GetAmbushDRM keeps the minimum of this
			// value and each usable leader's DRM, so 99 survives only when no leader qualified.
			ambushDRMAttacker.SetModifier(DRModifier.LEADERSHIP(99f));
			// Ambush is possible only in Wood or Building terrain. Any unit of either side that is
			// in melee cancels it. Once it is cancelled, GetAmbushDRM is not called for the units
			// that follow.
			if(ccA.location.terrain.Is(typeof(Wood)) || ccA.location.terrain.Is(typeof(Building)))
				ccA.qualifiesForAmbush = true;
			bool noSMC = true;
			foreach(Unit unit in ccA.attackerUnits)
			{
				if(unit.Is(typeof(SMC)))
					noSMC = false;
				if(ccA.qualifiesForAmbush)
				{
					if(unit.isInMelee)
						ccA.qualifiesForAmbush = false;
					else
						GetAmbushDRM(ambushDRMAttacker, unit);
				}
			}
			// A side with no SMC in the attack gets its SMC slot locked at once.
			if(noSMC)
				ccA.attackerSMCLocked = true;
			noSMC = true;
			DRM ambushDRMDefender = new DRM();
			ambushDRMDefender.SetModifier(DRModifier.LEADERSHIP(99f));
			foreach(Unit unit in ccA.defenderUnits)
			{
				if(unit.Is(typeof(SMC)))
					noSMC = false;
				if(ccA.qualifiesForAmbush)
				{
					if(unit.isInMelee)
						ccA.qualifiesForAmbush = false;
					else
						GetAmbushDRM(ambushDRMDefender, unit);
				}
			}
			if(noSMC)
				ccA.defenderSMCLocked = true;
			if(ccA.qualifiesForAmbush)
			{
				UnityThreadHelper.Dispatcher.Dispatch(() => DoAmbushDr(ccA, ambushDRMAttacker, ambushDRMDefender)).Wait();
			}
		}
		
		UnityThreadHelper.Dispatcher.Dispatch(() => Test_UI(ww2t.guiActor)).Wait();
	}
	
	/// <summary>
	/// Each side rolls one die and adds its DRM, and the lower total wins. A side gains ambush
	/// status only if its total is at least 3 below the other side's. Example: attacker 2 plus 0
	/// gives 2, defender 4 plus 1 (pinned) gives 5, and 2 &lt;= 5 - 3, so the attacker gets ambush
	/// status. Otherwise sideWithAmbushStatus is left as it was.
	/// </summary>
	private void DoAmbushDr(CloseCombatAttack ccA, DRM ambushDRMAttacker, DRM ambushDRMDefender)
	{
		// A leftover 99 means no leader applied, so it is replaced with 0 before it can distort
		// the total.
		if(ambushDRMAttacker.GetModifier(DRModifier.LEADERSHIP_NAME) == 99f)
			ambushDRMAttacker.SetModifier(DRModifier.LEADERSHIP(0f));
		if(ambushDRMDefender.GetModifier(DRModifier.LEADERSHIP_NAME) == 99f)
			ambushDRMDefender.SetModifier(DRModifier.LEADERSHIP(0f));
		int attackerDr = ww2t.dice.Roll(1).sum;
		int totalAttacker = attackerDr + (int)ambushDRMAttacker.result;
		int defenderDr = ww2t.dice.Roll(1).sum;
		int totalDefender = defenderDr + (int)ambushDRMDefender.result;
		if(totalAttacker <= totalDefender - 3)
			ccA.sideWithAmbushStatus = ww2t.scenario.attacker;
		else if(totalDefender <= totalAttacker - 3)
			ccA.sideWithAmbushStatus = ww2t.scenario.defender;
		// The event shows the location, each side's dr, its signed DRM and its total, then the
		// side with ambush status.
		ViewEvent vEvent = new ViewEvent();
		vEvent.AddLocation(ccA.location);
		int line = vEvent.AddLine();
		vEvent.AddValue(line, "Ambush", Color.red);
		vEvent.AddValue(line, "Advance into Woods/Building CC", Color.blue);
		line = vEvent.AddLine();
		vEvent.AddValue(line, ww2t.scenario.GetNationalityBySide(ww2t.scenario.attacker), Color.blue);
		vEvent.AddValue(line, "dr " + attackerDr + (ambushDRMAttacker.result < 0 ? " -" : " +") +
		Mathf.Abs(ambushDRMAttacker.result) + " DRM = ", Color.black);
		vEvent.AddValue(line, totalAttacker.ToString(), Color.black);
		line = vEvent.AddLine();
		vEvent.AddValue(line, ww2t.scenario.GetNationalityBySide(ww2t.scenario.defender), Color.blue);
		vEvent.AddValue(line, "dr " + defenderDr + (ambushDRMDefender.result < 0 ? " -" : " +") +
		Mathf.Abs(ambushDRMDefender.result) + " DRM = ", Color.black);
		vEvent.AddValue(line, totalDefender.ToString(), Color.black);
		line = vEvent.AddLine();
		vEvent.AddValue(line, "Qualified for ambush", Color.red);
		vEvent.AddValue(line, ccA.sideWithAmbushStatus == string.Empty ? "Nobody" :
			ww2t.scenario.GetNationalityBySide(ccA.sideWithAmbushStatus), Color.blue);
		ww2t.game.vM.Display("ShowEvent", new System.Object[]{vEvent});
	}
	
	/// <summary>
	/// Adds to drm the penalties for one unit: CX if exhausted, plus 1 each if broken or pinned. A
	/// leader in good order and not pinned can lower the shared LEADERSHIP value, but never raise
	/// it.
	/// </summary>
	private void GetAmbushDRM(DRM drm, Unit u)
	{
		if(u.isExhausted)
			drm.AddModifier(DRModifier.CX());
		if(u.Is(typeof(Infantry)))
		{
			Infantry inf = (Infantry)u;
			if(inf.isBroken)
				drm.AddModifier(DRModifier.BROKEN(1f));
			if(inf.isPinned)
				drm.AddModifier(DRModifier.PINNED(1f));
			if(inf.Is(typeof(Leader)))
			{
				Leader ldr = (Leader)inf;
				if(ldr.IsInGoodOrder() && !ldr.isPinned)
					drm.SetModifier(DRModifier.LEADERSHIP(Mathf.Min(drm.GetModifier(DRModifier.LEADERSHIP_NAME),
						ldr.GetLeadershipDRM())));
			}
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
	
	public override bool TestCanEndPhase(string actor)
	{
		// Checks run in order: base test, then unresolved attacks, then whether this side has
		// already ended. The first failure sets tooltipEndPhase.
		canEndPhase = base.TestCanEndPhase(actor);
		if(canEndPhase)
		{
			foreach(CloseCombatAttack ccA in ww2t.scenario.closeCombatAttacks)
			{
				if(!ccA.isResolved)
				{
					tooltipEndPhase = Tooltip.TOOLTIP_CLOSE_COMBAT_CLOSE_COMBAT_NOT_RESOLVED;
					canEndPhase = false;
					
					break;
				}
			}
			
			if(canEndPhase)
			{
				if(actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase)
				{
					tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
					canEndPhase = false;
				}
				else if(actor == ww2t.scenario.defender && ww2t.scenario.defenderHasEndedPhase)
				{
					tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
					canEndPhase = false;
				}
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
			// Both players must end the phase. Until then the UI is retested, so the side still
			// acting sees its current options.
			if(ww2t.scenario.attackerHasEndedPhase && ww2t.scenario.defenderHasEndedPhase)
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
		// The close combat menu is enabled for the GUI actor before the base refresh runs.
		vM.Display("EnableScenarioCloseCombatMenu", new System.Object[]{ww2t.guiActor});
		
		base.Refresh();
	}
}
