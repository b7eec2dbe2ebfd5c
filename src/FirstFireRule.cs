/*
 * Decides whether the defender may fire on the stack that moved most recently, and then carries
 * out that fire. Test runs a chain of checks in which the first failure clears canDo and leaves
 * its tooltip, and later blocks are skipped. As it passes, Test builds the fireAttack and
 * fireGroup fields, which Test_UI reads for its tooltip and Command_FirstFire executes, so the
 * command re-runs Test first. After the attack, the command updates the fire status of units and
 * support weapons, leaves residual firepower, runs morale checks for final protective fire and
 * queues covered arcs for machine guns.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class FirstFireRule : AbstractPhaseRule
{
    /// <summary>
    /// Rebuilt by each Test that passes the selection checks, and read by Test_UI and
    /// Command_FirstFire straight after their own Test call.
    /// </summary>
    private FireAttack fireAttack;
    private FireGroup fireGroup;
    /// <summary>
    /// Reset to a single space at the start of each Test and handed by ref to FireGroup.AddUnit.
    /// </summary>
    private string hint;
    /// <summary>
    /// Taken from the scenario's last moving stack during Test; Command_FirstFire fires on and
    /// updates this same stack.
    /// </summary>
    private MovingStack movingStack;

    public FirstFireRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 200;
        ww2tEvent = ww2tEvent_;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool ok = Test(actor);
        if (ok)
        {
            // The tooltip comes from fireAttack only when Test succeeded, because only then were
            // fireAttack and fireGroup built and given their TEM.
            vM.Display("EnableButton", "Defensive First Fire");
            tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
        }
        else
        {
            vM.Display("DisableButton", "Defensive First Fire");
        }
        return ok;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        hint = " ";

        if (canDo)
        {
            // Only the scenario defender may first fire; any other actor is stopped here.
            if (actor != ww2t.scenario.defender)
            {
                tooltip = Tooltip.TOOLTIP_FIRST_FIRE_PLAYER;
                canDo = false;
            }
        }

        if (canDo)
        {
            movingStack = ww2t.scenario.GetLastMovingStack();
            // A missing stack gets the MF-spent tooltip, and a stack with no units left gets its
            // own tooltip.
            if (movingStack == null)
            {
                tooltip = Tooltip.TOOLTIP_FIRST_FIRE_MF_SPENT;
                canDo = false;
            }
            else if (movingStack.GetUnits().Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_FIRST_FIRE_NO_UNITS_LEFT;
                canDo = false;
            }
        }

        // movingStack is not null here, since the null case above already cleared canDo.
        if (canDo && movingStack.IsOffboard())
        {
            tooltip = Tooltip.TOOLTIP_FIRST_FIRE_OFFBOARD;
            canDo = false;
        }

        if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_UNITS;
            canDo = false;
        }

        HexVertex hexVertex = null;
        if (canDo)
        {
            // After a bypass move, the defender must have selected the hex of the stack's last
            // location. If a vertex of that hex is also selected, it is passed to the attack
            // setup; otherwise hexVertex stays null.
            if (movingStack.HasBypassedDuringLastMove())
            {
                if (!ww2t.selection.IsDefenderHexSelected() || (ww2t.selection.GetDefenderHex() != movingStack.GetLastLocation().hex))
                {
                    tooltip = Tooltip.TOOLTIP_FIRST_FIRE_ON_BYPASS;
                    canDo = false;
                }
                else if (ww2t.selection.IsDefenderHexVertexSelected())
                {
                    hexVertex = ww2t.selection.GetDefenderHexVertex();
                }
            }
        }

        if (canDo)
        {
            fireAttack = new FireAttack(ww2t, FireAttackType.FirstFire);
            fireAttack.SetupAttackedUnitsAndLocations(actor, movingStack, hexVertex);

            fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
            List<SupportWeapon> sws = ww2t.selection.GetSupportWeapons(actor, actor);
            // Each support weapon is checked in a fixed order, and the first failing condition
            // sets the tooltip and stops the loop. For example, if the stack spent 2 MF in its
            // last move and this weapon has already fired 2 shots at it, the weapon is rejected,
            // while 1 shot lets it continue.
            foreach (SupportWeapon sw in sws)
            {
                if (movingStack.GetShotsFiredByDefender(sw) == movingStack.GetLastMFSpent())
                {
                    tooltip = Tooltip.TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF;
                    canDo = false;
                    break;
                }
                else if (!sw.isPossessed)
                {
                    tooltip = Tooltip.TOOLTIP_SW_UNPOSSESSED;
                    canDo = false;
                    break;
                }
                else if (sw.isMalfunctioned)
                {
                    tooltip = Tooltip.TOOLTIP_SW_MALFUNCTIONED;
                    canDo = false;
                    break;
                }
                else if (!InfantryIsCapableOfFiringSW(sw.isPossessedByInfantry, ref tooltip))
                {
                    canDo = false;
                    break;
                }
                else if (sw.Is(typeof(DemolitionCharge)))
                {
                    tooltip = Tooltip.TOOLTIP_DC_FIRE_ATTACK;
                    canDo = false;
                    break;
                }
                // AddSupportWeapon may clear canDo and set the tooltip itself, which the check
                // after it turns into a stop.
                fireGroup.AddSupportWeapon(sw, ref canDo, ref tooltip, fireAttack);
                if (!canDo)
                {
                    break;
                }
            }

            // Units are examined only when every selected support weapon was accepted.
            if (canDo)
            {
                List<Unit> us = ww2t.selection.GetUnits(actor, actor);
                foreach (Unit u in us)
                {
                    if (movingStack.GetShotsFiredByDefender(u) == movingStack.GetLastMFSpent())
                    {
                        tooltip = Tooltip.TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF;
                        canDo = false;
                        break;
                    }

                    // Only infantry get the capability check; other unit types go straight to
                    // AddUnit.
                    if (u.Is(typeof(Infantry)))
                    {
                        Infantry inf = (Infantry)u;
                        if (!InfantryIsCapableOfFiring(inf, ref tooltip))
                        {
                            canDo = false;
                            break;
                        }
                    }
                    fireGroup.AddUnit(u, ref canDo, ref tooltip, ref hint, fireAttack);
                    if (!canDo)
                    {
                        break;
                    }
                }
            }

            // Counters were selected, but neither MMCs nor support weapons ended up in the group.
            if (canDo && fireGroup.mmcs.Count == 0 && fireGroup.sws.Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_UNITS;
                canDo = false;
            }
        }

        if (canDo)
        {
            fireGroup.TestValidity(ref canDo, ref tooltip, fireAttack);
        }

        if (canDo)
        {
            // TEM is set only after the whole group is valid, so Test_UI and Command_FirstFire
            // always see a fully prepared attack.
            fireAttack.DetermineTEM(fireGroup);
        }

        return canDo;
    }

    /// <summary>
    /// Checks good order, then offboard, then temporary immobilization; the first failure sets the
    /// tooltip. On success the tooltip is left unchanged.
    /// </summary>
    private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip)
    {
        bool isCapable = true;
        if (!infantry.IsInGoodOrder())
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
            isCapable = false;
        }
        else if (infantry.IsOffboard())
        {
            tooltip = Tooltip.TOOLTIP_OFFBOARD;
            isCapable = false;
        }
        else if (infantry.isTemporarilyImmobilized)
        {
            tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
            isCapable = false;
        }
        return isCapable;
    }

    /// <summary>
    /// Applies the same three checks to the infantry that possesses a support weapon.
    /// </summary>
    private bool InfantryIsCapableOfFiringSW(Infantry infantry, ref string tooltip)
    {
        bool isCapable = true;
        if (!infantry.IsInGoodOrder())
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
            isCapable = false;
        }
        else if (infantry.IsOffboard())
        {
            tooltip = Tooltip.TOOLTIP_OFFBOARD;
            isCapable = false;
        }
        else if (infantry.isTemporarilyImmobilized)
        {
            tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
            isCapable = false;
        }
        return isCapable;
    }

    public void Command_FirstFire(string actor)
    {
        if (Test(actor))
        {
            fireAttack.Execute(fireGroup);
            // Collects the units that use final protective fire, grouped by location, for one
            // morale check per location further down.
            Dictionary<Location, List<Unit>> finalProtectiveFireUnitsByLocation = new Dictionary<Location, List<Unit>>();
            foreach (Unit u in fireGroup.mmcs)
            {
                // mmcs holds Unit values, so the type is checked before the cast. A unit that has
                // not fired goes to first fire. One that has first fired but not final fired
                // counts as subsequent first fire and is marked final fired. One already final
                // fired uses final protective fire and is recorded for a morale check.
                if (u.Is(typeof(MMC)))
                {
                    MMC mmc = (MMC)u;
                    movingStack.FiredUponBy(u);
                    if (mmc.hasFirstFired && !mmc.hasFinalFired)
                    {
                        fireAttack.subsequentFirstFireUsed = true;
                        mmc.FinalFire();
                    }
                    else if (mmc.hasFinalFired)
                    {
                        fireAttack.finalProtectiveFireUsed = true;
                        if (!finalProtectiveFireUnitsByLocation.ContainsKey(mmc.location))
                        {
                            finalProtectiveFireUnitsByLocation.Add(mmc.location, new List<Unit>());
                        }
                        finalProtectiveFireUnitsByLocation[mmc.location].Add(mmc);
                    }
                    else
                    {
                        mmc.FirstFire();
                    }
                    // Cowering adds a final-fire mark on top of whichever branch ran above.
                    if (fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(mmc))
                    {
                        mmc.FinalFire();
                    }
                    mmc.Refresh();
                }
            }
            // This loop runs after the MMC loop because finalProtectiveFireUsed is set there. When
            // any MMC used final protective fire, every leader in the group joins the morale-check
            // list at its own location.
            foreach (Leader leader in fireGroup.leaders)
            {
                leader.FirstFire();
                if (fireAttack.finalProtectiveFireUsed)
                {
                    if (!finalProtectiveFireUnitsByLocation.ContainsKey(leader.location))
                    {
                        finalProtectiveFireUnitsByLocation.Add(leader.location, new List<Unit>());
                    }
                    finalProtectiveFireUnitsByLocation[leader.location].Add(leader);
                }
                leader.Refresh();
            }

            // Syncs the moving stack with the attack's resulting units before support weapons and
            // residual fire are handled.
            movingStack.SyncUnits(fireAttack.fireAttackTarget.resultingUnits);

            List<SupportWeapon> machineGunsForCoveredArc = new List<SupportWeapon>();
            foreach (SupportWeapon sw in fireGroup.sws)
            {
                movingStack.FiredUponBy(sw);
                sw.isPossessedByInfantry.UseSupportWeapon(sw);
                fireAttack.CheckForMalfunctionedSupportWeapon(sw);
                // A weapon that already first fired is now final fired. Otherwise, if the first
                // die exceeds its rate of fire or its owner cowers, it is marked first fired, and
                // also final fired on cowering. For example, with rate of fire 2, a die of 3 marks
                // it, while a die of 1 keeps multiple rate of fire.
                if (sw.hasFirstFired)
                {
                    sw.hasFinalFired = true;
                }
                else if (!sw.hasFinalFired)
                {
                    if (fireAttack.diceRoll.result[0] > sw.rateOfFire || fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry))
                    {
                        sw.hasFirstFired = true;

                        if (fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry))
                        {
                            sw.hasFinalFired = true;
                        }
                    }
                    else
                    {
                        // Only a medium or heavy machine gun that kept its rate of fire while in
                        // Wood or Building terrain is queued for a covered arc.
                        if (sw.location.terrain.Is(typeof(Wood)) || sw.location.terrain.Is(typeof(Building)))
                        {
                            if (sw.Is(typeof(MediumMachineGun)) || sw.Is(typeof(HeavyMachineGun)))
                            {
                                machineGunsForCoveredArc.Add(sw);
                            }
                        }
                        vM.Log("Support Weapon # " + sw.id + " retains multiple rate of fire");
                    }
                }
                sw.Refresh();
            }

            // random select SWs on malfunction result
            fireAttack.RandomSelectMalfunctionedSupportWeapons();

            Location lastLocation = movingStack.GetLastLocation();
            Location bypassedLocation = null;
            // After a bypass, target locations in the bypassed hex leave their residual firepower
            // at the hex's own location rather than at their key location.
            if (movingStack.HasBypassedDuringLastMove())
            {
                bypassedLocation = lastLocation.hex.GetLocation();
            }

            //leave residual fire. Consider subsequent first fire too
            foreach (KeyValuePair<Location, FireAttackTargetLocation> kvp in fireAttack.fireAttackTarget.fireAttackTargetLocations)
            {
                if (movingStack.HasBypassedDuringLastMove())
                {
                    if (kvp.Key.hex == bypassedLocation.hex)
                    {
                        FireAttack.LeaveResidualFirepower(ww2t, kvp.Value.GetHighestIFTFPResult(), bypassedLocation);
                    }
                    else
                    {
                        FireAttack.LeaveResidualFirepower(ww2t, kvp.Value.GetHighestIFTFPResult(), kvp.Key);
                    }
                }
                else
                {
                    FireAttack.LeaveResidualFirepower(ww2t, kvp.Value.GetHighestIFTFPResult(), kvp.Key);
                }
            }

            foreach (Infantry inf in fireGroup.infantryLosingInherentFirepower)
            {
                inf.LoseInherentFirepower();
            }

            // The group is stored in the scenario only when a leader directs it and it is new.
            if (fireGroup.isDirectedByLeader && fireGroup.isNewFireGroup)
            {
                ww2t.scenario.AddFireGroup(fireGroup);
            }

            fireAttack.ShowEvent(fireGroup, ww2t.scenario.defender);

            // check for Morale Check due to final protective fire
            if (fireAttack.finalProtectiveFireUsed)
            {
                // Switches llmcMode to Location before the per-location morale checks, which all
                // reuse the attack's dice roll.
                ww2t.llmcMode = LLMCMode.Location;
                foreach (KeyValuePair<Location, List<Unit>> kvp in finalProtectiveFireUnitsByLocation)
                {
                    MoraleCheck mc = new MoraleCheck(fireAttack.diceRoll, kvp.Value, 0);
                    ViewEvent events = new ViewEvent(kvp.Key);
                    events.AddLine();
                    events.AddValue("MC due to Units using FPF", Color.black);
                    events.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
                    events.AddLine();
                    events.AddValue("Loc #" + kvp.Key.id);
                    events.AddLine();
                    events.AddValue("Units ");
                    foreach (Unit u in kvp.Value)
                    {
                        events.AddValue("#" + u.id + " ");
                    }
                    events.AddLine();
                    events.AddValue("KIA " + mc.unitsEliminated, Color.red);
                    events.AddValue("CR " + mc.unitsReduced, Color.red);
                    events.AddValue("Broken " + mc.unitsBroken, Color.red);
                    events.AddValue("Pinned " + mc.unitsPinned, Color.red);
                    ww2t.game.vM.Display("ShowEvent", events);
                }
            }

            // add covered arcs to machine guns which fired
            foreach (SupportWeapon mg in machineGunsForCoveredArc)
            {
                // Skips guns that malfunctioned in this attack's checks or that already have a
                // covered arc.
                if (!mg.isMalfunctioned && !mg.HasCoveredArc())
                {
                    mg.SetSWCoveredArc(fireAttack.fireAttackTarget.fireAttackTargetLocations);
                    // A blocking event for the attacker is queued only for arcs whose direction is
                    // neither Up nor Down.
                    if (mg.coveredArc.direction != CADirection.Up && mg.coveredArc.direction != CADirection.Down)
                    {
                        ww2t.scenario.QueueEvent(new WW2TSetSWCoveredArcEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, mg, fireAttack.fireAttackTarget.fireAttackTargetLocations));
                    }
                }
            }

            // Re-evaluates the phase so the buttons reflect the new state.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            // When Test fails, Log is called instead of firing.
            Log();
        }
    }

    public void Command_AskCanFirstFire(string actor, string item)
    {
        ShowTooltip(actor, item);
    }
}
