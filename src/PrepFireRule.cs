using System.Collections.Generic;

/*
 * PrepFireRule
 * 
 * A major combat sub-phase in which Good OrderInfantry can fire at an Advancing enemy Personaldn.
 * Occurs directly after the Rally Sub-Phase during the Prep-Fire Phase.
 * 
 * 
 * Restrictions
 * 
 * 185 Only Good Order Infantry that are wholly in one type of terrain are eligible to Prep Fire
 * 186 Infantry that is (was) Bunched or Pinned are not eligible to Prep Fire
 * 187 Infantry that has Broken due to an immediately preceding Rally Die Roll cannot Prep Fire
 * 188 Infantry that has remained under or been placed under a Fire Counter may not Prep Fire
 * 189 Infantry that has remained under or been placed under a Residual Firepower Counter may not Prep Fire
 */
public class PrepFireRule : AbstractPhaseRule
{
    /// <summary>
    /// Built and filled by Test, then reused by Test_UI and Command_PrepFire, so they only hold
    /// meaning right after a Test that returned true.
    /// </summary>
    private FireAttack fireAttack;
    private FireGroup fireGroup;
    private string hint;

    public PrepFireRule(Phase phase_)
        : base(phase_)
    {
        // Rule ordering value; RallyRule and RecombineHalfSquadRule use 170 and the SW rules 180.
        priority = 160;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        // The tooltip is read from fireAttack and fireGroup, which Test only sets when it
        // succeeds, so it must not be built on the failure branch.
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Display("EnableButton", new object[] { "Prep Fire" });
            tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
            
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Prep Fire" });
        }

        return canDo;
    }

    public override bool Test(string actor)
    {
        // The base checks run first; each later step runs only while canDo stays true, so the
        // first failing check decides the tooltip.
        canDo = base.Test(actor);
        // Reset on every call so a hint from an earlier selection never carries over into this
        // one.
        hint = " ";

        // specifically prep fire
        if (canDo)
        {
            // Only the scenario attacker may prep fire; the defender gets a player tooltip
            // instead.
            if (actor != ww2t.scenario.attacker)
            {
                tooltip = Tooltip.TOOLTIP_PREP_FIRE_PLAYER;
                canDo = false;
            }
        }

        if (canDo)
        {
            if (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_SELECT_ATTACKING_UNITS;
                canDo = false;
            }
        }

        if (canDo)
        {
            // A fresh attack per Test, so targets from an earlier selection are never reused; the
            // target set-up can itself clear canDo.
            fireAttack = new FireAttack(ww2t, FireAttackType.PrepFire);
            fireAttack.SetupAttackedUnitsAndLocations(actor, ww2t.scenario.defender, ref canDo, ref tooltip);
        }


        if (canDo)
        {
            // firing unit(s)
            fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
            
            // SWs first
            List<SupportWeapon> sws = ww2t.selection.GetSupportWeapons(actor, actor); 
            // Support weapons are checked before the units, so a failure on any selected SW stops
            // the whole test before infantry are looked at.
            foreach (SupportWeapon sw in sws)
            {
            /*
             * R 121 Possessed Support Weapon Attacks
             * CH 8.9 Support Weapon Fire Attack 
             * 203.1 Only Possessed Support Weapons can Fire
             * 204 DC's may not make prep Fire Attacks
             */
                if (!sw.isPossessed)
                {
                    tooltip = Tooltip.TOOLTIP_SW_UNPOSSESSED;
                    canDo = false;
                    break;
                }
                
                // A SW that has prep fired stays out of any further prep fire in this phase.
                if (sw.hasPrepFired)
                {
                    tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
                    canDo = false;
                    break;
                }
                
                if (sw.isMalfunctioned)
                {
                    tooltip = Tooltip.TOOLTIP_SW_MALFUNCTIONED;
                    canDo = false;
                    break;
                }


                // although an infantry can only possess 1 sw, keep this code here for consistency with fire code as needed
                if (!InfantryIsCapableOfFiringSW(sw.isPossessedByInfantry, ref tooltip))
                {
                    canDo = false;
                    break;
                }


                // Demolition charges are refused only after the possessor check, so a broken or
                // offboard possessor reports that tooltip first.
                if (sw.Is(typeof(DemolitionCharge)))
                {
                    tooltip = Tooltip.TOOLTIP_DC_FIRE_ATTACK;
                    canDo = false;
                    break;
                }


                // testvalidity also done here that count not exceeded up to four units
                fireGroup.AddSupportWeapon(sw, ref canDo, ref tooltip, fireAttack);
                if (!canDo)
                {
                    break;
                }
            }


            // MMCs (mmcs include halfsquads and squads)
            if (canDo)
            {
                // Non-infantry units skip the capability check but still go through AddUnit, which
                // does its own validity checks.
                List<Unit> units = ww2t.selection.GetUnits(actor, actor);

                foreach (Unit unit in units)
                {
                    // R 130 Infantry unit(s) and their individually possessed SW(s)
                    // only infantry can fire/possess sws
                    if (unit.Is(typeof(Infantry)))
                    {
                        Infantry infantry = (Infantry)unit;
                        if (!InfantryIsCapableOfFiring(infantry, ref tooltip))
                        {
                            // R 142 MMC's do not add CX DRM for FIRING stacks with Leaders                      

                            // R 143 MMC's do not Lose Inherent Firepower
                            canDo = false;
                            // The first unit that cannot fire fails the whole group and its
                            // tooltip is the one shown.
                            break;
                        }
                    }

                    // testvalidity in adduniit 
                    // - same location, same side, unique in firinggrp, continue if not 4 units
                    // - togther with sw (ok as list), sw same loc and nationality else not
                    fireGroup.AddUnit(unit, ref canDo, ref tooltip, ref hint, fireAttack);
                    if (!canDo)
                    {
                        break;
                    }
                }
            }

            if (canDo)
            {
                // An empty group can remain when the selection holds no SW and no unit, so this
                // gives the select tooltip instead of an empty attack.
                if (fireGroup.mmcs.Count == 0 && fireGroup.sws.Count == 0)
                {
                    tooltip = Tooltip.TOOLTIP_SELECT_ATTACKING_UNITS;
                    canDo = false;
                }
            }
        }

        if (canDo)
        {
            // Group-wide checks run only after every member has been added one at a time.
            fireGroup.TestValidity(ref canDo, ref tooltip, fireAttack);
        }

        if (canDo)
        {
            // TEM is fixed here during Test, which is why Command_PrepFire can execute with no
            // recalculation.
            fireAttack.DetermineTEM(fireGroup);
        }

        return canDo;
    }


    /// <summary>
    /// Checks one infantry unit for prep fire; the first failing condition sets the tooltip and
    /// later ones are skipped.
    /// </summary>
    private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip)
    {
        /*
            * R 183 Infantry (six-Squad) equivalents that are Good OrderInfantry and in a Cluster are 
            * eligible to Prep Fire against an Advance into that Location by one or more enemy Personaldn. 
            * Each must also meet all requirements [CH 8.2 Prep Fire Attack Requirements]. 
            */

        bool canDo = true;

        // R 185 Only Good Order Infantry that are wholly in one type of terrain are eligible to Prep Fire
        // * R 186 Infantry that is (was) Bunched or Pinned are not eligible to Prep Fire
        //  part of Good order already check
        // R 187 Infantry that has Broken due to an immediately preceding Rally Die Roll cannot Prep Fire


        // 188; 195 Fire Counter; 203 FB; 208 Crewed weapon pinned; 227 Load pinned vehicle    
        if (infantry.hasPrepFired && !infantry.Is(typeof(Leader)))
        {
            // Leaders are excused from the has-prep-fired bar, so a leader may direct or join a
            // further prep fire.
            tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
            canDo = false;
        }
        else if (infantry.isBoundingFire)
        {
            tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING;
            canDo = false;
        }
        // IsInGoodOrder checks innate and concealment stuff
        else if (!infantry.IsInGoodOrder())
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
            canDo = false;
        }
        else if (infantry.IsOffboard())
        {
            tooltip = Tooltip.TOOLTIP_OFFBOARD;
            canDo = false;
        }
        else if (infantry.isTemporarilyImmobilized)
        {
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
			canDo = false;
        }
        return canDo;
    }

    /// <summary>
    /// Checks the possessor of a SW; unlike InfantryIsCapableOfFiring it skips the has-prep-fired
    /// and bounding tests, since those are tracked on the SW itself.
    /// </summary>
    private bool InfantryIsCapableOfFiringSW(Infantry infantry, ref string tooltip)
    {
        bool canDo = true;
        if (!infantry.IsInGoodOrder())
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
            canDo = false;
        }
        else if (infantry.IsOffboard())
        {
            tooltip = Tooltip.TOOLTIP_OFFBOARD;
            canDo = false;
        }
        else if (infantry.isTemporarilyImmobilized)
        {
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
			canDo = false;
        }
        return canDo;
    }

    public void Command_PrepFire(string actor)
    {
        // Test runs again so fireAttack and fireGroup match the current selection before anything
        // is executed.
        if (Test(actor))
        {
            // attack drms got calculated during test when fire group assembled
            fireAttack.Execute(fireGroup);


            // for normal fire we always add marking fire counter as only smoke on stack is marked and there is no SFF
            //  but for prep fire rule says that when it is marked by psmoke than only when a good order unit survived and 
            // - only then its marked (by SMOKE in MarkSurvivorWithMarker through AddFireCounter), 
            // - it is never marked with Residual FP only(!)
            foreach (MMC firingUnit in fireGroup.mmcs)
            {
                // mark firing unit
                firingUnit.PrepFire();
                // Refresh comes after PrepFire so the counter shows the new prep-fired state.
                firingUnit.Refresh();
            }

            // mark
            foreach (Leader firingUnit in fireGroup.leaders)
            {
                // mark firing unit
                firingUnit.PrepFire();
                firingUnit.Refresh();
            }


            // R 204 (CG) For fire only purposes, MGs(using canEmplace field as guide) that can emplace may expand their area of possibly combustible terrain in a Building or Wood Location to every level 
            // if the terrain has Emplaced and was in Normal Orientation and did NOT Move previously in the PlayerTurn
            List<SupportWeapon> swsForCoveredArc = new List<SupportWeapon>();
            // mark
            foreach (SupportWeapon sw in fireGroup.sws)
            {
                // mark firing sw's infantry - when it has a weapon that can have more than one rate of fire - when not malfunctioned
                // and it stays in the same location when firing - and not exceeding 2 rate of fire. 
                // r 130 only mmc's and sws can fire (no weapon) 
                // 155 therefore enough to do for sw
                // and r 151: not need for leaders, far ahaeda and brave can keep lor so dont include them.
                sw.isPossessedByInfantry.UseSupportWeapon(sw);

                // The malfunction check has to run before the rate-of-fire test, because the
                // branch below reads the dice roll it leaves behind.
                fireAttack.CheckForMalfunctionedSupportWeapon(sw);
                
                // Only the first die is compared with rateOfFire; for example, a first die of 4
                // against ROF 2 marks the SW as prep fired, while a 2 keeps it able to fire again.
                if (fireAttack.diceRoll.result[0] > sw.rateOfFire || fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry))
                {
                    sw.hasPrepFired = true;
                    sw.Refresh();
                }
                else
                {
                    // check if sw that can enmplace, in wood or building, not emplaced and with normal orientation
                    // R 204 (CG) For fire only purposes, MGs(using canEmplace field as guide) that can emplace may expand their area of possibly combustible terrain in a Building or Wood Location to every level 
                    // if the terrain has Emplaced and was in Normal Orientation and did NOT Move previously in the PlayerTurn
                    if (sw.location.terrain.Is(typeof(Wood)) || sw.location.terrain.Is(typeof(Building)))
                    {
                        if (sw.Is(typeof(MediumMachineGun)) || sw.Is(typeof(HeavyMachineGun)))
                        {
                            // Only MMG and HMG in wood or building terrain that keep their rate of
                            // fire are queued for a covered arc, once the attack event has been
                            // shown.
                            swsForCoveredArc.Add(sw);
                        }

                    }
                    vM.Log("Support Weapon # " + sw.id + " retains multiple rate of fire");
                }

            }

            // mark sw's that can fire multiple times for possible malfunction
            fireAttack.RandomSelectMalfunctionedSupportWeapons();

            // mark leaders
            foreach (Infantry infantry in fireGroup.infantryLosingInherentFirepower)
            {
                // R 192 whilst accompanied by one or more non-Leader Good Order Infantry whom are not eligible to fire
                infantry.LoseInherentFirepower();
            }
            // A group is stored on the scenario only when a leader directs it and it is newly
            // formed, so an existing group is not added a second time.
            if (fireGroup.isDirectedByLeader && fireGroup.isNewFireGroup)
            {
                ww2t.scenario.AddFireGroup(fireGroup);
            }

            fireAttack.ShowEvent(fireGroup, ww2t.scenario.attacker);

            foreach (SupportWeapon sw in swsForCoveredArc)
            {
                // A malfunctioned SW or one that already has a covered arc is left unchanged.
                if (!sw.isMalfunctioned && !sw.HasCoveredArc())
                {
                    sw.SetSWCoveredArc(fireAttack.fireAttackTarget.fireAttackTargetLocations);

                    // Up and Down arcs are set with no event; only horizontal arcs queue a
                    // blocking covered-arc event for the attacker.
                    if (sw.coveredArc.direction != CADirection.Up && sw.coveredArc.direction != CADirection.Down)
                    {
                        ww2t.scenario.QueueEvent(new WW2TSetSWCoveredArcEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, sw, fireAttack.fireAttackTarget.fireAttackTargetLocations));
                    }
                }
            }
            // Buttons are refreshed afterwards because the units marked as prep fired can no
            // longer pass Test.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
    }

    public void Command_AskCanPrepFire(string actor, string item)
    {
        ShowTooltip(actor, item);
    }
}
