/*
 * Lets the attacker mark selected units as Bounding Fire, which lifts exhaustion and leaves them
 * able to fire fully in the Advancing Fire Phase. Test checks the actor and the selection, applies
 * firing-capability checks to Infantry only, and caches the units. Command_OpportunityFire re-runs
 * Test, marks those units and runs concealment checks on them.
 */
using System.Collections.Generic;

public class OpportunityFireRule : AbstractPhaseRule
{

    /// <summary>
    /// Units gathered by the last Test for Command_OpportunityFire to mark.
    /// </summary>
    private List<Unit> opportunityFireUnits;

    public OpportunityFireRule(Phase phase_) : base(phase_)
    {
        // Priority 160 in the rule ordering listed beside it.
        priority = 160; // DI Phase: 200, FI = 180, MU = 180 : SSI = 160, OF = 160 : AMR =150, FMR = 150 : BR = 140, SCR = 140 : PFR = 110, EFR = 110 : SR = 90, APR = 90
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    /// <summary>
    /// Runs Test and toggles the "Opportunity Fire" button.
    /// </summary>
    public override bool Test_UI(string actor)
    {
        bool canPass = Test(actor);
        if (canPass)
        {
            vM.Display("EnableButton", new object[] { "Opportunity Fire" });
            tooltip = "Mark Unit(s) with Bounding Fire so they can fully fire in Advancing Fire Phase";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Opportunity Fire" });
        }
        return canPass;
    }

    public override bool Test(string actor)
    {
        // The base result seeds canDo, and every later check can only clear it.
        canDo = base.Test(actor);

        if (canDo)
        {
            if (actor != ww2t.scenario.attacker)
            {
                tooltip = Tooltip.TOOLTIP_OPPORTUNITY_FIRE_PLAYER;
                canDo = false;
            }
        }

        if (canDo)
        {
            // The emptiness check counts every selected counter, while the loop below iterates
            // only selected units.
            if (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_OPPORTUNITY_FIRE_SELECT;
                canDo = false;
            }
        }

        if (canDo)
        {
            opportunityFireUnits = new List<Unit>();
            foreach(Unit unit in ww2t.selection.GetUnits(actor, actor))
            {
                // Only Infantry is checked for firing capability. Other units are added directly.
                if (unit.Is(typeof(Infantry))) { 
                    Infantry infantry = (Infantry)unit;
                    if (!InfantryIsCapableOfFiring(infantry, ref tooltip)) {
                        canDo = false; 
                        break;
                    }
                }
                opportunityFireUnits.Add(unit);
            }
        }
        return canDo;
    }

    /// <summary>
    /// Applies the checks in order, and the first that applies writes its reason into the rule's
    /// tooltip through ref and returns false. For example, a unit that has prep fired and is broken
    /// reports prep fire.
    /// </summary>
    private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip)
    {
        bool capableOfFiring = true;
        if (infantry.hasPrepFired)
        {
            tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
            capableOfFiring = false;
        }
        else if (infantry.isBoundingFire)
        {
            tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING;
            capableOfFiring = false;
        }
        else if (!infantry.IsInGoodOrder())
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
            capableOfFiring = false;
        }
        else if (infantry.IsOffboard())
        {
            tooltip = Tooltip.TOOLTIP_OFFBOARD;
            capableOfFiring = false;
        }

        else if (infantry.isTemporarilyImmobilized)
        {
            tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
            capableOfFiring = false;
        }
        return capableOfFiring;
    }

    public void Command_OpportunityFire(string actor)
    {
        // Re-running Test rebuilds opportunityFireUnits from the current selection.
        if (Test(actor))
        {
            foreach (Unit unit in opportunityFireUnits) {
                // Once marked, Infantry fails a later Test with the bounding tooltip, and
                // MovementRule refuses to move the unit.
                unit.isBoundingFire = true;
                // Exhaustion is cleared along with the marking.
                unit.isExhausted = false;
                unit.Refresh();
            }
            // Marking can cost concealment in view of good-order enemy ground units, and any
            // reveal is requested for the other side.
            ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
            concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(opportunityFireUnits);
            concealmentCheck.RequestRevealEvent(opportunityFireUnits, actor, ww2t.scenario.GetOtherSide(actor));

            vM.Log("Unit marked as Bounding Fire");

            // Re-evaluates the phase's UI after marking.
            phase.Test_UI(ww2t.guiActor);
        } else
        {
            // Test failed, so the stored reason is logged.
            Log();
        }
    }

    /// <summary>
    /// Shows the tooltip holding the reason from the last Test.
    /// </summary>
    public void Command_AskCanOpportunityFire(string actor, string item)
    {
        ShowTooltip(actor, item);
    }

}
