/*
 * Lets the side's one selected broken unit try to rally itself. Test checks the selection and
 * computes selfRallyDRM: a base of +1, plus 4 for desperation morale, minus 1 in a building or
 * wood. It also decides whether the attempt counts as a field promotion. Command_SelfRally re-runs
 * Test and uses those fields. It rolls two dice: a natural 12 gives casualty reduction, and
 * otherwise a final total at or below broken morale rallies. The outcome is shown as a ViewEvent,
 * and the unit's id is recorded so Test refuses it a second attempt.
 */
using System;
using UnityEngine;

public class SelfRallyRule : AbstractPhaseRule
{

    /// <summary>
    /// Set by Test; after a natural 12 it is replaced by whatever CasualtyReduction returns.
    /// </summary>
    private Unit unitToSelfRally;
    /// <summary>
    /// True only when the unit lacks canSelfRally, the attacker has no field promotion MMC yet, and
    /// the actor is the attacker.
    /// </summary>
    private bool isFieldPromotion;

    private int selfRallyDRM;

    public SelfRallyRule(Phase phase_) : base(phase_)
    {
        priority = 170;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool everything_is_ok = Test(actor);
        if (everything_is_ok)
        {
            vM.Display("EnableButton", "Self Rally");
            tooltip = "Self Rally selected Unit with DRM " + selfRallyDRM;
        }
        else
        {
            vM.Display("DisableButton", "Self Rally");
        }
        return everything_is_ok;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        unitToSelfRally = null;
        // Every Test restarts from the base modifier of +1.
        selfRallyDRM = 1;

        if (canDo && ww2t.selection.GetUnits(actor, actor).Count != 1)
        {
            // see Inspection and InspectionSelection classes and Inspection.PassMouseOverEventToCounter method
            tooltip = Tooltip.TOOLTIP_SELF_RALLY_SELECT_ONE;
            canDo = false;
        }

        if (canDo)
        {
            // The one selected unit's desperation morale adds +4, and an unbroken one cannot
            // rally.
            foreach (Unit unit_ in ww2t.selection.GetUnits(actor, actor))
            {
                // Exactly one unit is selected at this point, so this loop body runs once.
                unitToSelfRally = unit_;
                if (unitToSelfRally.isDesperationMorale)
                {
                    selfRallyDRM += 4;
                }
                if (!unitToSelfRally.isBroken)
                {
                    tooltip = Tooltip.TOOLTIP_SELF_RALLY_NOT_BROKEN;
                    canDo = false;
                }
            }

            if (canDo && unitToSelfRally != null)

            {
                // Looks at the owner's other counters in the same location. A good-order leader
                // there blocks the attempt unless the rallying unit is itself a leader.
                foreach (PlayerCounter playerCounter in unitToSelfRally.hex.GetPlayerCounters(unitToSelfRally.locationID, unitToSelfRally.owner))
                {
                    if (playerCounter != unitToSelfRally)
                    {
                        if (playerCounter.Is(typeof(Leader)))
                        {
                            Leader leader = (Leader)playerCounter;
                            // FAQ 31.1 allows that the Unit, that retries to Self-Rally itself, is a Leader
                            if (!unitToSelfRally.Is(typeof(Leader)) && leader.IsInGoodOrder())
                            {
                                tooltip = Tooltip.TOOLTIP_SELF_RALLY_LEADER_PRESENT;
                                canDo = false;
                                break;
                            }
                        }
                    }
                }
            }

            isFieldPromotion = false;

            if (canDo)
            {
                // A unit that cannot normally self-rally may still try as a field promotion, but
                // only for the attacker and only while none is already recorded.
                if (!unitToSelfRally.canSelfRally)
                {
                    if (ww2t.scenario.attackerFieldPromotionMMC != Counter.NONE)
                    {
                        tooltip = Tooltip.TOOLTIP_SELF_RALLY_ALREADY_FIELD_PROMOTION;
                        canDo = false;
                    }
                    else
                    {
                        if (actor != ww2t.scenario.attacker)
                        {
                            tooltip = Tooltip.TOOLTIP_SELF_RALLY_FIELD_PROMOTION_ATTACKER;
                            canDo = false;
                        }
                        else
                        {
                            isFieldPromotion = true;
                        }
                    }
                }
            }

            if (canDo)
            {
                // A unit whose id is already recorded may not try again.
                if (ww2t.scenario.infantriesAttemptedRally.Contains(unitToSelfRally.id))
                {
                    tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONCE;
                    canDo = false;
                }
                else
                {
                    // Example: a desperation-morale unit in wood gets 1 + 4 - 1 = 4.
                    if (unitToSelfRally.location.terrain.Is(typeof(Building)) || unitToSelfRally.location.terrain.Is(typeof(Wood)))
                    {
                        selfRallyDRM -= 1;
                    }
                }
            }
        }

        return canDo;
    }

    public void Command_SelfRally(string actor)
    {
        if (Test(actor))
        {
            ViewEvent viewEvent = new ViewEvent();
            viewEvent.AddLocation(unitToSelfRally.location);
            int line = viewEvent.AddLine();
            viewEvent.AddValue(line, "Self Rally", Color.black);
            viewEvent.AddValue(line, ww2t.scenario.GetNationalityBySide(actor), Color.blue);
            int selfRallyCRs = 0;
            int selfRallySuccesses = 0;
            int selfRallyFails = 0;

            line = viewEvent.AddLine();
            DiceRoll d1 = ww2t.dice.Roll(2);
            int selfRallyDRnat = d1.sum;
            // Example: a roll of 7 plus DRM 1 gives 8. This rallies against broken morale 8 and
            // fails against 7.
            int selfRallyDRfin = selfRallyDRnat + selfRallyDRM;

            // A natural 12 always gives Casualty Reduction, whatever the DRM. CasualtyReduction
            // returns the new unit, which may be null, and the null check further down relies on
            // this; the event shows the unit that rolled.
            Unit rollingUnit = unitToSelfRally;
            if (selfRallyDRnat == 12)
            {
                vM.Log("Infantry: " + unitToSelfRally.id + " Self Rally attempt failed with original DR of 12 which results in Casualty Reduction");
                unitToSelfRally = unitToSelfRally.CasualtyReduction(false);
                selfRallyCRs++;
            }
            else
            {
                if (selfRallyDRfin <= unitToSelfRally.brokenMorale)
                {
                    if (isFieldPromotion)
                    {
                        // The probe runs before Rally, with the natural roll and the unit still
                        // broken.
                        WW2TFieldPromotionEvent.Probe(ww2t, selfRallyDRnat, unitToSelfRally);
                    }
                    unitToSelfRally.Rally();
                    selfRallySuccesses++;
                    vM.Log("Infantry: " + unitToSelfRally.id + " succeeded in Self Rally with original DR/final DR of " + selfRallyDRnat + "/" + selfRallyDRfin);
                }
                else
                {
                    selfRallyFails++;
                    vM.Log("Infantry: " + unitToSelfRally.id + " Self Rally attempt failed with original DR/final DR of " + selfRallyDRnat + "/" + selfRallyDRfin);
                }
            }



            // A DRM of 0 is shown as " +0".
            viewEvent.AddValue(line,
                             rollingUnit.GetType().ToString() + " #"
                             + rollingUnit.id + "  Morale " + rollingUnit.brokenMorale + " DR "
                             + selfRallyDRnat + (selfRallyDRM < 0 ? " -" : " +") + Mathf.Abs(selfRallyDRM) + " DRM = ", Color.black);

            viewEvent.AddValue(line, selfRallyDRfin.ToString(), Color.black);

            line = viewEvent.AddLine();
            viewEvent.AddValue(line,
                            "Self Rallied " + selfRallySuccesses.ToString() + " Failed " + selfRallyFails.ToString() + " CR " + selfRallyCRs.ToString(),
                            Color.red);

            vM.Display("ShowEvent", viewEvent);

            if (unitToSelfRally != null)
            {
                // The id recorded is that of the unit after any casualty reduction.
                ww2t.scenario.infantriesAttemptedRally.Add(unitToSelfRally.id);
                if (unitToSelfRally.Is(typeof(MMC)))
                {
                    // Set for any MMC that made an attempt, not only field promotions. Once it is
                    // no longer Counter.NONE, Test refuses later field promotions.
                    ww2t.scenario.attackerFieldPromotionMMC = unitToSelfRally.id;
                }
            }
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
    }

    public void Command_AskCanSelfRally(string actor, string item)
    {
        ShowTooltip(actor, item);
    }
}
