using System.Collections.Generic;
using System;
using UnityEngine;

public class RecoverSWRule : AbstractPhaseRule
{
    private Infantry recoveringInfantry;
    private SupportWeapon recoveredSupportWeapon;

    /// <summary>
    /// Built up in Test from the CX modifier; the success threshold in Command_RecoverSW depends on
    /// it.
    /// </summary>
    private DRM drm;

    MovingStackQuery movingStackQuery;
    List<Unit> movingUnits;

    public RecoverSWRule(Phase phase_)
        : base(phase_)
    {
        priority = 180;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            vM.Display("EnableButton", new object[] { "Recover Support Weapon" });
            // The threshold in this tooltip must stay the same as the one Command_RecoverSW
            // compares against.
            tooltip = "Recover with dr < 6 with DRM " + drm.result + ", MF 1 in Movement Phase";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Recover Support Weapon" });
        }

        return result;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        // Only the attacker may recover a SW.
        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_RECOVER_SW_PLAYER;
            canDo = false;
        }

        // R 156 
        // Nationality - no check: can be anything
        // Dismantled - there is no selector for that so no need to check either

        if (canDo && ww2t.selection.GetPlayerCounters(actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
            canDo = false;
        }

        if (canDo)
        {
            List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters(actor);

            recoveringInfantry = null;
            recoveredSupportWeapon = null;

            drm = new DRM();

            foreach (PlayerCounter pc in playerCounters)
            {
                if (pc.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    canDo = false;
                    break;
                }

                if (pc.Is(typeof(Infantry)))
                {
                    if (recoveringInfantry != null)
                    {
                        tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
                        canDo = false;
                        break;
                    }

                    recoveringInfantry = (Infantry)pc;

                    // An exhausted unit takes the CX modifier on the recovery dr.
                    if (recoveringInfantry.isExhausted)
                    {
                        drm.SetModifier(DRModifier.CX());
                    }


                    // The MF and pinned checks apply only in the Movement Phase; in other phases
                    // any infantry can attempt.
                    if (phase.GetType() == typeof(MovementPhase))
                    {
                        // R 156 Only a SA at MF cost of 1 is required to Recover a dismantled SW
                        if (recoveringInfantry.mf < 1)
                        {
                            tooltip = Tooltip.TOOLTIP_RECOVER_SW_MF;
                            canDo = false;
                            break;
                        }

                        // R 156 pinned or not good order
                        if (recoveringInfantry.isPinned || !recoveringInfantry.IsInGoodOrder())
                        {
                            tooltip = Tooltip.TOOLTIP_RECOVER_SW_GOOD_ORDER;
                            canDo = false;
                            break;
                        }
                    }
                }
                else if (pc.Is(typeof(SupportWeapon)))
                {
                    if (recoveredSupportWeapon != null)
                    {
                        tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
                        canDo = false;
                        break;
                    }

                    recoveredSupportWeapon = (SupportWeapon)pc;

                    if (recoveredSupportWeapon.isPossessed)
                    {
                        tooltip = Tooltip.TOOLTIP_RECOVER_SW_MUST_BE_UNPOSSESSED;
                        canDo = false;
                        break;
                    }
                }
            }

            // Must be 1 Infantry, and 1 SW
            if (canDo)
            {
                if (recoveringInfantry == null || recoveredSupportWeapon == null)
                {
                    tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
                    canDo = false;
                }
            }

            // Both SW, Recovering must be in Same Location            
            if (canDo)
            {
                if (recoveringInfantry.location != recoveredSupportWeapon.location)
                {
                    tooltip = Tooltip.TOOLTIP_RECOVER_SW_LOCATION;
                    canDo = false;
                }
            }

            if (canDo)
            {
                // Each pairing of infantry and SW is allowed one attempt, whether it succeeded or
                // not.
                KeyPair keyPair = new KeyPair(recoveringInfantry.id, recoveredSupportWeapon.id);
                if (ww2t.scenario.infantryRecoveryAttempts.Contains(keyPair))
                {
                    tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_UNUSED_INFANTRY;
                    canDo = false;
                }
            }

            // movement phase repetitive stack affecting movement prohobitions
            if (phase.GetType() == typeof(MovementPhase) && canDo)
            {
                movingUnits = new List<Unit>();
                movingUnits.Add(recoveringInfantry);

                // always need to query before createstack because, if not repetition is not checked, what stacklevel recovering unit is at, etc
                movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);

                MovingStack bypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();
                if (bypassStack != null)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                    canDo = false;
                }
                else
                {
                    // allow split stack - no need to use itobject we will apply query to recoveringInfantry, moveresult ref we may not use hthen we move and recover at same time
                    if (movingStackQuery.isSubStack)
                    {
                        // force movingstackquery to recreate the create movingstack to be on the substack - as the query was not done with the substack in mind                            
                        movingStackQuery.isSubStack = false;
                    }

                    // must be last stack, no choice of not enough MF as checked before in this test
                    MovingStack dashStack = ww2t.scenario.GetLastUnfinishedDashStack();
                    // An unfinished dash stack blocks recovery, just as an unfinished bypass stack
                    // does.
                    if (dashStack != null)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                        canDo = false;
                    }
                }
            }
        }

        return canDo;
    }

    public void Command_RecoverSW(string actor)
    {
        if (Test(actor))
        {
            ViewEvent viewEvent = new ViewEvent();
            viewEvent.AddLocation(recoveringInfantry.location);

            int linesIndex = viewEvent.AddLine();
            viewEvent.AddValue(linesIndex, "Recover SW", Color.black);
            viewEvent.AddValue(linesIndex, ww2t.scenario.GetNationalityBySide(actor), Color.blue);

            linesIndex = viewEvent.AddLine();
            KeyPair keyPair = new KeyPair(recoveringInfantry.id, recoveredSupportWeapon.id);
            // The attempt is recorded before rolling, so a failed roll uses up the pairing as
            // well.
            ww2t.scenario.infantryRecoveryAttempts.Add(keyPair);

            int dr = ww2t.dice.Roll(1).sum;

            float recoveryFinalDr = dr + drm.result;

            viewEvent.AddValue(linesIndex, recoveringInfantry.GetType().ToString() + " #" + recoveringInfantry.id + "  dr " + dr + (drm.result < 0 ? " -" : " +") + Math.Abs(drm.result) + " DRM = ", Color.black);
            viewEvent.AddValue(linesIndex, recoveryFinalDr.ToString(), Color.black);

            linesIndex = viewEvent.AddLine();


            // Success is a final dr below 6; for example, a dr of 5 with the CX modifier folded in
            // can miss the threshold when that modifier is positive.
            if (recoveryFinalDr < 6)
            {
                recoveredSupportWeapon.RecoverByInfantry(recoveringInfantry);

                viewEvent.AddValue(linesIndex, "Successfully recovered SW # " + recoveredSupportWeapon.id, Color.red);
                vM.Log("SW recovered by infantry: " + recoveringInfantry.id + " with original/final dr of " + dr + "/" + recoveryFinalDr);
            }
            else
            {
                viewEvent.AddValue(linesIndex, "Recovery failed of SW # " + recoveredSupportWeapon.id, Color.red);
                vM.Log("SW recovery attempt failed with original/final dr of " + dr + "/" + recoveryFinalDr);
            }

            ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });


            // R 157 (CG) A 1MF cost to Move into a Location must first be paid to Recover a dismantled SW in a Location counter 
            // only for movement phase (substack allowed -we have to use the original unit here so we can only change something when 
            // moving the stack with recovering infantry but that much wnat even be save as there may have been ltt enemy move in the way -> engine err
            // and much more code!

            if (phase.GetType() == typeof(MovementPhase))
            {
                // we do not need moveresult here as were also not enforcing the minumum of 1 mf its just a guidance that it must be enough after MF charge
                // so just use original movementstack

                MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, recoveringInfantry.location);

                // In the Movement Phase the unit pays 1 MF where it stands, and the stack records
                // the recovery with that cost.
                recoveringInfantry.Move(1, recoveringInfantry.location);
                recoveringInfantry.Refresh();

                movingStack.RecoverSW(recoveringInfantry.location, 1);

                ww2t.inspection.Refresh();

                ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, recoveringInfantry.location));
                // Residual firepower is checked non-blocking first, and then a blocking event
                // reports the 1 MF spent.
                ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Recover SW (MF spent)", recoveringInfantry.location, recoveringInfantry.location, 1));

                phase.Test_UI(ww2t.guiActor);
            }
            else
            {
                phase.Test_UI(ww2t.guiActor);
            }
        }
        else
        {
            Log();
        }
    }

    public void Command_AskCanRecoverSW(string actor, string item)
    {
        ShowTooltip(actor, item);
    }
}
