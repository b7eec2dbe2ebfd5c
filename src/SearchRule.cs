/*
 * Checks whether the attacker's selected units, all in one location, may search, and then carries
 * the search out. Test gathers the selection into fields: the moving units, the MMCs, the best
 * leader, the origin location, the summed drm and the moving-stack query. Command_SearchSearch
 * reads those fields right after it re-runs Test, so they only hold good after a successful Test.
 * Test_UI runs the same check to enable or disable the Search button and to show the drm in its
 * tooltip. Command_Search spends one MF per unit in place, rolls one die, and queues
 * residual-firepower, search and MF-expenditure events.
 */
using System.Collections.Generic;
using UnityEngine;

public class SearchRule : AbstractPhaseRule
{

    /// <summary>
    /// Every selected unit that passed the checks, in selection order; it feeds both
    /// QueryMovingStack and GetMovingStack.
    /// </summary>
    private List<Unit> movingUnits;

    /// <summary>
    /// Squads and half squads counted so far; the count decides how much the next one lowers drm.
    /// </summary>
    private List<MMC> mmcs;
    private Leader leader;
    /// <summary>
    /// Summed modifier for the search die roll; a lower value gives a larger useCounter in
    /// Command_Search.
    /// </summary>
    private float drm;
    /// <summary>
    /// Leadership drm of the chosen leader, or 0 with no leader; added to drm once, after the loop.
    /// </summary>
    private float leadershipDRM;
    private MovingStackQuery movingStackQuery;
    /// <summary>
    /// The one location every moving unit must share; the search and all queued events use it.
    /// </summary>
    private Location originLocation;


    public SearchRule(Phase phase_) : base(phase_)
    {
        priority = 180;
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
            vM.Display("EnableButton", "Search");
            tooltip = "Search for hidden Units, ends move, becomes TI, drm " + drm;
        }
        else
        {
            vM.Display("DisableButton", "Search");
        }
        return everything_is_ok;
    }

    public override bool Test(string actor)
    {
        // Each later check runs only while canDo is still true, so the tooltip keeps the first
        // reason that failed.
        canDo = base.Test(actor);

        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_SEARCH_ACTOR;
            canDo = false;
        }

        if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_SEARCH_SELECT;
            canDo = false;
        }

        // The fields are rebuilt on every Test so no value from an earlier selection carries over.
        if (canDo)
        {
            // LOS is not needed as you can only search to a location in LOS
            drm = 0;
            leadershipDRM = 0;
            mmcs = new List<MMC>();
            originLocation = null;
            movingUnits = new List<Unit>();
            leader = null;
            // The loop stops at the first failing unit, which leaves the fields partly filled, but
            // canDo is then false.
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
            {
                if (unit.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_SEARCH_OFFBOARD;
                    canDo = false;
                    break;
                }
                if (unit.isPinned)
                {
                    tooltip = Tooltip.TOOLTIP_SEARCH_PINNED;
                    canDo = false;
                    break;
                }

                if (!unit.IsInGoodOrder())
                {
                    tooltip = Tooltip.TOOLTIP_SEARCH_GOOD_ORDER;
                    canDo = false;
                    break;
                }

                if (unit.hasMoveEnded || unit.mf < 1)
                {
                    tooltip = Tooltip.TOOLTIP_SEARCH_MF;
                    canDo = false;
                    break;
                }

                if (unit.hasPrepFired || unit.isBoundingFire)
                {
                    tooltip = Tooltip.TOOLTIP_SEARCH_FIRE;
                    canDo = false;
                    break;
                }
                // The first MMC, if a squad, gives -1 and each later squad -2; a half squad gives
                // 0 as the first MMC and -1 after that. Squad, squad, half squad gives -1 -2 -1 =
                // -4.
                if (unit.Is(typeof(Squad)))
                {
                    if (mmcs.Count == 0)
                    {
                        drm -= 1;
                    }
                    else
                    {
                        drm -= 2;
                    }
                    mmcs.Add((MMC)unit);
                }
                else if (unit.Is(typeof(HalfSquad)))
                {
                    if (mmcs.Count > 0)
                    {
                        drm -= 1;
                    }
                    mmcs.Add((MMC)unit);
                }
                else if (unit.Is(typeof(Leader)))
                {
                    // The first unpinned leader is kept, and only an unpinned leader with a lower
                    // GetLeadershipDRM replaces it, so the lowest value wins.
                    Leader leader_ = (Leader)unit;
                    if (leader == null)
                    {
                        if (!leader_.isPinned)
                        {
                            leader = leader_;
                            leadershipDRM = leader.GetLeadershipDRM();
                        }
                    }
                    else
                    {
                        // leader with better ldrDRM
                        if (leader_.GetLeadershipDRM() < leader.GetLeadershipDRM())
                        {
                            if (!leader_.isPinned)
                            {
                                leader = leader_;
                                leadershipDRM = leader.GetLeadershipDRM();
                            }
                        }
                    }
                }

                // Each exhausted unit adds +1, whatever its type.
                if (unit.isExhausted)
                {
                    drm += 1;
                }
                movingUnits.Add(unit);

                // The first unit fixes the origin; any unit elsewhere stops the search.
                if (originLocation == null)
                {
                    originLocation = unit.location;
                }
                else if (originLocation != unit.location)
                {
                    // all units for a movement step must be of one location
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
                    canDo = false;
                    break;
                }
            }
            // Example: one squad (-1) with a leader whose drm is -1 gives drm -2.
            drm += leadershipDRM;
        }

        if (canDo)
        {
            movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);

            // A stack may not mix new and old units.
            if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
                canDo = false;
            }
            else
            {
                // A bypass or dash stack that has not finished blocks any search.
                MovingStack lastUnfinishedBypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();
                if (lastUnfinishedBypassStack != null)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                    canDo = false;
                }
                else
                {
                    MovingStack lastUnfinishedDashStack = ww2t.scenario.GetLastUnfinishedDashStack();
                    if (lastUnfinishedDashStack != null)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                        canDo = false;
                    }
                }
            }
        }

        return canDo;
    }

    public void Command_Search(string actor)
    {
        // Test is re-run so the stored fields match the current selection.
        if (Test(actor))
        {
            MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);
            foreach (Unit unit in movingStack.GetUnits())
            {
                // Each unit spends 1 MF without leaving originLocation, then is set TI and
                // redrawn.
                unit.Move(1, originLocation);
                unit.TI();
                unit.Refresh();
            }
            DiceRoll diceRoll = ww2t.dice.Roll(1);
            int drNatural = diceRoll.sum;
            int drFinal = drNatural + (int)drm;
            // drFinal is clamped to 0..6 and subtracted from 6. Roll 4 with drm -3 gives 1, so
            // useCounter is 5. Roll 2 with drm -3 gives -1, clamped to 0, so useCounter is 6. Roll
            // 6 with drm +1 gives 7, clamped to 6, so useCounter is 0.
            int useCounter = 6 - Mathf.Max(Mathf.Min(drFinal, 6), 0);
            movingStack.Search(originLocation, 1);
            movingStack.SyncUnits(movingStack.GetUnits());
            // a unit may be revealed when search
            ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
            concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits(), true, false);
            concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
            // The events are queued in this order: residual firepower (non-blocking), then the
            // search result, then the MF spent.
            ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, originLocation));
            ww2t.scenario.QueueEvent(new WW2TSearchEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, originLocation, useCounter, drNatural, drFinal, (int)drm));
            ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Search (MF spent)", originLocation, originLocation, 1));
            ww2t.inspection.InspectPlayerCountersNew(originLocation.hex);
            ww2t.selection.DeselectAllLocations(actor);
            // The phase re-tests its rules so the buttons match the new state.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
    }

    public void Command_AskCanSearch(string actor, string item)
    {
        ShowTooltip(actor, item);
    }

}
