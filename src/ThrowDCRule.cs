/*
 * Checks and resolves a thrown demolition charge attack. Test runs a chain of checks, each guarded
 * by canDo, that stops at the first failure and leaves its reason in tooltip. Along the way it
 * fills phaseCase, location, movingStack, dc, throwingInfantry, elevationDelta, fireAttack and
 * fireGroup. Command_ThrowDC re-runs Test and uses those fields to attack the selected Location,
 * sometimes makes a second DC attack on the thrower's own Location, and then spends and destroys
 * the charge.
 */
using System.Collections.Generic;
using UnityEngine;


public class  ThrowDCRule : AbstractPhaseRule
{
	private FireAttack fireAttack;
	private FireGroup fireGroup;
	private DemolitionCharge dc;
	private Location location;
	private Infantry throwingInfantry;
	/// <summary>
	/// Holds one of the PHASE_CASE_ values. Test sets it from the current phase and falls back to
	/// prep fire for any phase it does not match.
	/// </summary>
	private int phaseCase;
	private static int PHASE_CASE_PREPFIRE = 0;
	private static int PHASE_CASE_ADVANCINGFIRE = 1;
	private static int PHASE_CASE_DEFENSIVEFIRE = 2;
	private static int PHASE_CASE_FIRSTFIRE = 3;
	/// <summary>
	/// The thrower's level minus the target's level. A positive value means throwing down; Test
	/// refuses -1 or lower.
	/// </summary>
	private float elevationDelta;
	private MovingStack movingStack;
	
	public ThrowDCRule(Phase phase_) : this(phase_, null) { }
	public ThrowDCRule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_)
	{
		priority = 160;
		ww2tEvent = ww2tEvent_;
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
			vM.Display("EnableButton", "Throw Demolition Charge");
			// Relies on the fireAttack and fireGroup built by the successful Test just above.
			tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
			
		} else {
			vM.Display("DisableButton", "Throw Demolition Charge");
		}
		return test;
	}
	// Test to Trigger the rule
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		if (canDo)
		{
			phaseCase = PHASE_CASE_PREPFIRE;
			// The infantryMovement phase maps to first fire, so the defender can throw a DC during
			// the attacker's movement.
			if(ww2t.scenarioPlayer.GetCurrentPhase() == ww2t.scenarioPlayer.advancingFirePhase)
			{
				phaseCase = PHASE_CASE_ADVANCINGFIRE;
				
			} else if(ww2t.scenarioPlayer.GetCurrentPhase() == ww2t.scenarioPlayer.defensiveFire)
			{
				phaseCase = PHASE_CASE_DEFENSIVEFIRE;
				
			} else if(ww2t.scenarioPlayer.GetCurrentPhase() == ww2t.scenarioPlayer.infantryMovement)
			{
				phaseCase = PHASE_CASE_FIRSTFIRE;
				
			}
		}
		if (canDo)
		{
			// && binds tighter than ||. In prep and advancing fire only the attacker may throw; in
			// first and defensive fire only the defender may.
			if
				(
					(phaseCase == PHASE_CASE_PREPFIRE || phaseCase == PHASE_CASE_ADVANCINGFIRE)
						&& actor != ww2t.scenario.attacker
						||
					(phaseCase == PHASE_CASE_FIRSTFIRE || phaseCase == PHASE_CASE_DEFENSIVEFIRE)
						&& actor != ww2t.scenario.defender
				)
			{
				tooltip = Tooltip.TOOLTIP_THROW_DC_PHASE;
				canDo = false;
			}
		}
		// One PlayerCounter and One Location selected
		if (canDo)
		{
			// Exactly one of the actor's counters and exactly one Location must be selected; none
			// or two of either fails.
			if (
				ww2t.selection.GetPlayerCounters(actor, actor).Count != 1
				|| ww2t.selection.GetLocations(actor).Count != 1
			)
			{
				tooltip = Tooltip.TOOLTIP_THROW_DC_SELECT_HEX_AND_LOCATION;
				canDo = false;
			}
		}
		if (canDo)
		{
			location = ww2t.selection.GetLocations(actor)[0];
		}
		if (canDo && phaseCase == PHASE_CASE_FIRSTFIRE)
		{
			// First fire targets the last stack that moved. A null, emptied or offboard stack
			// cannot be fired on.
			movingStack = ww2t.scenario.GetLastMovingStack();
			if (movingStack == null)
			{
				tooltip = Tooltip.TOOLTIP_FIRST_FIRE_MF_SPENT;
				canDo = false;
			} else if (movingStack.GetUnits().Count == 0){
				tooltip = Tooltip.TOOLTIP_FIRST_FIRE_NO_UNITS_LEFT;
				canDo = false;
			}
			if (canDo && movingStack.IsOffboard())
			{
				tooltip = Tooltip.TOOLTIP_FIRST_FIRE_OFFBOARD;
				canDo = false;
			}
			// If the moving stack has bypassed during the last move, the selected Location must be its last Location
			if (canDo && movingStack.HasBypassedDuringLastMove() &&  location != movingStack.GetLastLocation())
			{
				tooltip = Tooltip.TOOLTIP_THROW_DC_FF_LOCATION;
				canDo = false;
			}
		}
		// The PlayerCounter is a DemolitionCharge and is not possessed
		if (canDo)
		{
			dc = null;
			canDo = false;
			// A new FireGroup is built on every Test, so weapons from an earlier check do not
			// carry over.
			fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
			PlayerCounter p = ww2t.selection.GetPlayerCounters(actor, actor)[0];
			// canDo was cleared above, so it becomes true again only when the selected counter is
			// a DemolitionCharge.
			if (p.Is(typeof(DemolitionCharge)))
			{
				dc = (DemolitionCharge) p;
				canDo = true;
				if(!dc.isPossessed)
				{
					tooltip = Tooltip.TOOLTIP_PLACE_DC_UNPOSSESSED;
					canDo = false;
					
				} else if (dc.IsOffboard())
				{
					tooltip = Tooltip.TOOLTIP_THROW_DC_OFFBOARD;
					canDo = false;
				}
			}
			
		}
		// The selcted DemolitionCharge is possessed by an infantry
		if (canDo)
		{
			throwingInfantry = dc.isPossessedByInfantry;
			
			// The throwingInfantry is not broken
			if (throwingInfantry.IsInGoodOrder() == false)
			{
				tooltip = Tooltip.TOOLTIP_ATTACKING_UNIT_NOT_IN_GOOD_ORDER;
				canDo = false;
				
			} else if(throwingInfantry.isPinned) {
				
				tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
				canDo = false;
				
			} else {
				// The attacking Unit is Adajacent or at the same location as the Slected Location
				// Can be combined with TOOLTIP_THROW_DC_BUILDING
				float distance = throwingInfantry.location.hex.DistanceFrom(location.hex);
				if (distance > 1)
				{
					tooltip = Tooltip.TOOLTIP_PLACE_DC_ADJACENT;
					canDo = false;
				} else {
					// The Throwing Infantry is not below the Selected Location Level
					elevationDelta = throwingInfantry.location.level - location.level;
					// Example: a thrower at level 0 and a target at level 1 give -1, which is
					// refused. A thrower at level 2 and a target at level 0 give 2.
					if(elevationDelta <= -1)
					{
						tooltip = Tooltip.TOOLTIP_THROW_DC_LEVEL;
						canDo = false;
					} else if (distance == 0f && throwingInfantry.location.terrain.Is(typeof(Building))) {
						if (elevationDelta == 1f && throwingInfantry.location.HasStairwellDown())
						{
						
						} else if (elevationDelta >= 1f && throwingInfantry.location.hex.HasOpenGroundHexSide())
						{
						
						} else {
							tooltip = Tooltip.TOOLTIP_THROW_DC_BUILDING;
							canDo = false;
						}
					}
				}
			}
		}
		if (canDo)
		{
			// Each Test sets these flags anew from the thrower, before the phase checks.
			dc.ownerWasCX = dc.ownerWasElite = dc.dcWasCaptured = false;
			if (throwingInfantry.isExhausted)
			{
				dc.ownerWasCX = true;
			}
			if (throwingInfantry.Is(typeof(MMC)))
			{
				MMC mmc = (MMC) throwingInfantry;
				if (mmc.clazz == MMC.CLAZZ_ELITE)
				{
					dc.ownerWasElite = true;
				}
			}
			if (throwingInfantry.nationality != dc.nationality)
			{
				dc.dcWasCaptured = true;
			}
			//The throwing Infantry ha not prep fire or is not bounding
			if (phaseCase == PHASE_CASE_PREPFIRE)
			{
				if (throwingInfantry.hasPrepFired)
				{
					tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
					canDo = false;
				}
				else if (throwingInfantry.isBoundingFire)
				{
					tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING;
					canDo = false;
				}
			} else if (phaseCase == PHASE_CASE_ADVANCINGFIRE){
				if (throwingInfantry.hasPrepFired)
				{
					tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
					canDo = false;
				}
			} else if (phaseCase == PHASE_CASE_DEFENSIVEFIRE)
			{
				if (throwingInfantry.hasFinalFired)
				{
					tooltip = Tooltip.TOOLTIP_FINAL_FIRE_DEFENDER_UNIT_HAS_FINAL_FIRED;
					canDo = false;
				}
			} else if(phaseCase == PHASE_CASE_FIRSTFIRE)
			{
				if (throwingInfantry.hasFirstFired)
				{
					tooltip = Tooltip.TOOLTIP_DEFENDER_UNIT_HAS_FIRST_FIRED;
					canDo = false;
				}
			}
		}
		// Determine the fire
		if (canDo)
		{
			fireAttack = new FireAttack(ww2t, FireAttackType.ThrownDC);
			// In first and defensive fire the targets are the attacker's units in the Location,
			// with the moving stack passed along; otherwise they are the defender's units. This
			// call can itself clear canDo and set tooltip.
			if (phaseCase == PHASE_CASE_FIRSTFIRE || phaseCase == PHASE_CASE_DEFENSIVEFIRE)
			{
				fireAttack.SetupAttackedUnitsInDCLocation(actor, movingStack, location, ww2t.scenario.attacker, ref canDo, ref tooltip);
			} else {
				fireAttack.SetupAttackedUnitsInDCLocation(actor, null, location, ww2t.scenario.defender, ref canDo, ref tooltip);
			}
		}
		if (canDo)
		{
			fireGroup.AddSupportWeapon(dc, ref canDo, ref tooltip, fireAttack);
		}
		if (canDo)
		{
			fireGroup.TestValidity(ref canDo, ref tooltip, fireAttack);
		}
		if (canDo)
		{
			// TEM is worked out last, only after the group has been judged valid.
			fireAttack.DetermineTEM(fireGroup);
		}
		return canDo;
	}
	public void Command_ThrowDC (string actor)
	{
		if (Test(actor))
		{
			// The attacker resolves the attack by default and the defender does in defensive and
			// first fire. First fire also switches the mode to MovingStack.
			string executionActor = ww2t.scenario.attacker;
			LLMCMode mode = LLMCMode.Location;
			if (phaseCase == PHASE_CASE_DEFENSIVEFIRE || phaseCase == PHASE_CASE_FIRSTFIRE)
			{
				executionActor = ww2t.scenario.defender;
				if(phaseCase == PHASE_CASE_FIRSTFIRE)
				{
					mode = LLMCMode.MovingStack;
				}
			}
			// Execute a regular DC attack
			fireAttack.ExecuteDC(fireGroup, executionActor, mode);
			if (phaseCase == PHASE_CASE_FIRSTFIRE)
			{
				// First fire leaves residual firepower in the moving stack's last hex, one entry
				// per attacked Location, at that Location's highest IFT FP result.
				foreach( KeyValuePair<Location, FireAttackTargetLocation> kvp in fireAttack.fireAttackTarget.fireAttackTargetLocations)
				{
					FireAttack.LeaveResidualFirepower(ww2t, kvp.Value.GetHighestIFTFPResult(), movingStack.GetLastLocation().hex.GetLocation());
				}
			}
			// When the thrower is at most one level above the target and no support weapon broke
			// down, a second DC attack hits the thrower's own Location and targets the thrower's
			// own side. It uses a new FireAttack and FireGroup and adds the THROWN_DC(3f)
			// modifier. Test already refuses deltas of -1 or lower.
			if (elevationDelta <= 1f && fireAttack.breakdownSupportWeapons.Count == 0)
			{
				canDo = true;
				fireAttack = new FireAttack(ww2t, FireAttackType.ThrownDC);
				if (phaseCase == PHASE_CASE_FIRSTFIRE || phaseCase == PHASE_CASE_DEFENSIVEFIRE)
				{
					fireAttack.SetupAttackedUnitsInDCLocation(actor, null, throwingInfantry.location, ww2t.scenario.defender, ref canDo, ref tooltip);
				} else {
					fireAttack.SetupAttackedUnitsInDCLocation(actor, null, throwingInfantry.location, ww2t.scenario.attacker, ref canDo, ref tooltip);
				}
				fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
				fireGroup.AddSupportWeapon(dc, ref canDo, ref tooltip, fireAttack);
				fireAttack.DetermineTEM(fireGroup);
				fireGroup.drm.SetModifier(DRModifier.THROWN_DC(3f));
				fireAttack.ExecuteDC(fireGroup, executionActor, LLMCMode.Location);
			}
			// On every successful throw the charge is used by the thrower, the infantry listed in
			// fireGroup lose inherent firepower, and the DC is destroyed.
			throwingInfantry.UseSupportWeapon(dc);
			foreach ( Infantry inf in fireGroup.infantryLosingInherentFirepower )
			{
				inf.LoseInherentFirepower();
			}
			dc.Destroy();
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log();
		}
	}
	
	public void Command_AskCanThrowDC (string actor, string item)
	{
		ShowTooltip(actor, item);
	}
}
