using System;
using UnityEngine;

public class ReassembleSWRule : AbstractPhaseRule
{
    SupportWeapon sw;
    Infantry infantry;

    WW2TSetupUnitsEvent setupUnitsEvent;

    public ReassembleSWRule(Phase phase_) : this(phase_, null) { }
    public ReassembleSWRule(Phase phase_, WW2TEvent ww2tEvent_)
        : base(phase_)
    {
        priority = 180;

        // The event may be null; when it is given, reassembly stays allowed while that event is
        // blocking.
        if (ww2tEvent_ != null)
        {
            setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
        }
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool IsAnyEventBlocking()
    {
        // we allow assemble in setup event if matching setupevent
        if (setupUnitsEvent != null && ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent)
        {
            return false;
        }

        return base.IsAnyEventBlocking();
    }

    public override bool Test_UI(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Display("EnableButton", new object[] { "Reassemble Support Weapon" });
            tooltip = "Reassemble Support Weapon";

        }
        else
        {
            vM.Display("DisableButton", new object[] { "Reassemble Support Weapon" });
        }

        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        if (canDo)
        {
            // Reset at the start so Command_ReassembleSW uses only what this selection yields.
            sw = null;
            infantry = null;

            foreach (PlayerCounter pc in ww2t.selection.GetPlayerCounters(actor, actor))
            {
                if (pc.Is(typeof(Infantry)))
                {
                    // More than one infantry unit in the selection fails the test.
                    if (infantry != null)
                    {
                        tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
                        canDo = false;
                        break;
                    }

                    infantry = (Infantry)pc;

                    if (!infantry.IsInGoodOrder())
                    {
                        tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_GOOD_ORDER;
                        canDo = false;
                        break;
                    }

                }
                else if (pc.Is(typeof(SupportWeapon)))
                {
                    if (sw != null)
                    {
                        tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
                        canDo = false;
                        break;
                    }

                    sw = (SupportWeapon)pc;

                    if (!sw.isDismantled)
                    {
                        tooltip = Tooltip.TOOLTIP_ASSEMBLE_ALREADY;
                        canDo = false;
                        break;
                    }

                }
            }

            // must be one infantry and one support weapon
            if (canDo)
            {
                if (infantry == null || sw == null)
                {
                    tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
                    canDo = false;
                }
            }

            if (canDo)
            {
                // The unit has to possess the dismantled SW already; reassembling does not
                // transfer ownership.
                if (!infantry.supportWeapons.Contains(sw))
                {
                    tooltip = Tooltip.TOOLTIP_DISASSEMBLE_POSESSION;
                    canDo = false;
                }
            }


            // R 156.5 As a SA a dismantled SW may be assembled by a non-immobilized infantry unit                    
            // that started and ended the SA in Good Order, no OBA etc, und either has never used that support weapon previously in the turn or it can fire the weapon            
            if (canDo)
            {
                if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE || ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE)
                {
                    // r 156.5 assume means not yet used (so remove when rolled with rof dr less than usecount/position advantage)
                    // more than one sw is possessed
                    // marked hasbenused in a previous defensive fire or prep fire (assemble also in other phase), 
                    // forget about the hasused which is used in actual firing of normal wp which is done right after the sw is assembled with a dr for rof we hope?
                    int numSWUsed = infantry.supportWeaponsUsed.Count;

                    // SMC and half squad are at the limit after one SW used, a squad after two;
                    // reassembling would take that usage.
                    if (infantry.Is(typeof(SMC)) && numSWUsed == 1 || infantry.Is(typeof(HalfSquad)) && numSWUsed == 1 || infantry.Is(typeof(Squad)) && numSWUsed == 2)
                    {
                        // cant reassemble sw if everyone has fired in this phase
                        tooltip = Tooltip.TOOLTIP_DISASSEMBLE_USAGE_COUNT;
                        canDo = false;
                    }
                }
                // r 156 offboard infantry cant reassemble
                if (canDo)
                {
                    if (infantry.IsOffboard())
                    {
                        tooltip = Tooltip.TOOLTIP_OFFBOARD;
                        canDo = false;
                    }
                }
            }
        }
        return canDo;
    }

    public void Command_ReassembleSW(string actor)
    {
        if (Test(actor))
        {
            // Remove and add again around the flag change, presumably so possession bookkeeping
            // sees an assembled weapon.
            infantry.RemoveSupportWeapon(sw);
            sw.isDismantled = false;
            infantry.AddSupportWeapon(sw);

            sw.Refresh();

            // r 156.5 As a SA a dismantled SW may be assembled by a non-immobilized infantry unit that started and ended the SA 
            // in Good Order, no OBA etc, und either has never used that support weapon previously in the turn or it can fire the weapon
            // (not yet used that support weapon = multiple sws) r 151 not for leaders
            if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE || ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE)
            {
                // In the fire phases reassembly takes up one SW use, which is the count checked in
                // Test.
                infantry.UseSupportWeapon(sw);
            }

            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
    }

    public void Command_AskCanReassembleSW(string actor, string item)
    {
        ShowTooltip(actor, item);
    }
}
