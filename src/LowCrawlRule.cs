/*
 * Tests and performs a low crawl: moving routing units one location from their rout origin. The
 * checks depend on a RoutRule that must be supplied through SetRoutRule before any test. Test_UI
 * and Command_LowCrawl each start a thread that dispatches TestCanLowCrawl to the Unity dispatcher
 * and waits for it. The UI updates and the move are then dispatched as well. A successful test
 * stores location and mfCost, which LowCrawlInternal then queues as a rout event.
 */
using UnityEngine;
using UnityThreading;

public class LowCrawlRule : AbstractPhaseRule
{
    /// <summary>
    /// The larger of the terrain MF cost and 6. For example, a cost of 2 gives 6 and a cost of 8
    /// gives 8.
    /// </summary>
    public float mfCost;
    private float terrainEntranceCost;
    private Location location;
    /// <summary>
    /// Must be set through SetRoutRule before any test, because TestCanLowCrawl calls into it
    /// straight away.
    /// </summary>
    private RoutRule routRule;

    public LowCrawlRule(Phase phase_) : base(phase_)
    {
        priority = 121;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public void SetRoutRule(RoutRule routRule_)
    {
        routRule = routRule_;
    }

    public override bool Test_UI(string actor)
    {
        // Returns false at once; the real result only shows in the button state set later by the
        // thread.
        UnityThreadHelper.CreateThread(() => TestCanLowCrawlInternal_UI(actor));

        return false;
    }

    private bool TestCanLowCrawlInternal_UI(string actor)
    {
        var t = UnityThreadHelper.Dispatcher.Dispatch(() => TestCanLowCrawl(actor));
        bool ok = t.Wait<bool>();
        if (ok)
        {
            UnityThreadHelper.Dispatcher.Dispatch(() => { vM.Display("EnableButton", "Crawl"); tooltip = "Low Crawl Unit"; });
        }
        else
        {
            UnityThreadHelper.Dispatcher.Dispatch(() => vM.Display("DisableButton", "Crawl"));
        }
        return ok;
    }

    private bool TestCanLowCrawl(string actor)
    {
        // Sets up which units can or must rout before the base test and the rout checks run.
        routRule.SetupUnitsCanOrMustRout();
        canDo = base.Test(actor);
        if (canDo)
        {
            if (ww2t.selection.GetUnits(actor, actor).Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT;
                canDo = false;
            }
        }

        if (canDo)
        {
            routRule.SetupRoutingUnits(actor, ref canDo, ref tooltip);
            if (routRule.routingUnits.Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT;
                canDo = false;
            }
        }

        // select rout locations
        if (canDo)
        {
            // Target locations and the MF checks below use only the first routing unit.
            routRule.DetermineTargetLocations(routRule.routingUnits[0]);
            if (routRule.targetLocations.Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_ROUT_NO_ROUT_PATH;
                canDo = false;
            }
        }

        // Exactly one location must be selected as the destination.
        if (canDo && ww2t.selection.GetLocations(actor).Count != 1)
        {
            tooltip = Tooltip.TOOLTIP_ROUT_SELECT_HEX;
            canDo = false;
        }

        if (canDo)
        {
            location = ww2t.selection.GetLocations(actor)[0];

            if (!location.IsADJACENT(routRule.originLocationRout))
            {
                tooltip = Tooltip.TOOLTIP_ROUT_NOT_ADJACENT;
                canDo = false;
            }
        }

        if (canDo)
        {
            if (!routRule.CanEnterLocation(routRule.routingUnits[0], location))
            {
                tooltip = Tooltip.TOOLTIP_ROUT_CLOSER_TO_ENEMY;
                canDo = false;
            }
        }

        if (canDo)
        {
            mfCost = Mathf.Max(ww2t.terrainChart.GetMF(routRule.routingUnits[0].location, location), 6f);
            // The first routing unit must have at least mfCost MF left.
            if (routRule.routingUnits[0].mf < mfCost)
            {
                tooltip = Tooltip.TOOLTIP_ROUT_NOT_ENOUGH_MF;
                canDo = false;
            }
        }

        if (canDo)
        {
            // With pathStep 1, a rout path qualifies if entering its second location costs no more
            // than mfCost. In a longer path, the chosen location must also be adjacent to the
            // path's third location; in a two-location path, it must be that second location. For
            // example, for a path A, B, C the chosen location must be adjacent to C.
            bool pathOK = false;
            routRule.pathStep = 1;
            foreach (var path in routRule.paths)
            {
                Location pathLocation = path.Value[routRule.pathStep];
                float terrainEntranceCost = ww2t.terrainChart.GetMF(path.Value[routRule.pathStep - 1], pathLocation);
                if (mfCost >= terrainEntranceCost)
                {
                    if (path.Value.Count > routRule.pathStep + 1)
                    {
                        if (location.IsADJACENT(path.Value[routRule.pathStep + 1]))
                        {
                            pathOK = true;
                            break;
                        }
                    }
                    else
                    {
                        if (location == pathLocation)
                        {
                            pathOK = true;
                            break;
                        }
                    }
                }
            }
            if (!pathOK)
            {
                tooltip = Tooltip.TOOLTIP_ROUT_SELECT_VALID_HEX_IN_PATH;
                canDo = false;
            }
        }

        return canDo;
    }

    public void Command_LowCrawl(string actor)
    {
        UnityThreadHelper.CreateThread(() => LowCrawlThreaded(actor));
    }

    private void LowCrawlThreaded(string actor)
    {
        var t = UnityThreadHelper.Dispatcher.Dispatch(() => TestCanLowCrawl(actor));
        bool ok = t.Wait<bool>();
        if (ok)
        {
            UnityThreadHelper.Dispatcher.Dispatch(() => LowCrawlInternal(actor));
        }
        else
        {
            UnityThreadHelper.Dispatcher.Dispatch(() => Log());
        }
    }

    private void LowCrawlInternal(string actor)
    {
        foreach (Unit u in routRule.routingUnits)
        {
            if (u.Is(typeof(Infantry)))
            {
                Infantry inf = (Infantry)u;
                // Infantry with a PP MF malus shed weapons: with more than one, a blocking abandon
                // event is queued; with exactly one, it is dropped at once.
                if (inf.GetPPMFMalus() > 0)
                {
                    if (inf.supportWeapons.Count > 1)
                    {
                        ww2t.scenario.QueueEvent(new WW2TAbandonSWEvent(WW2TEvent.BLOCKING, actor, inf));
                    }
                    else if (inf.supportWeapons.Count == 1)
                    {
                        SupportWeapon sw = inf.supportWeapons[0];
                        sw.DropFromInfantry();
                        vM.Log("Infantry #" + inf.id + " abandones SW # " + sw.id + " due to lack of IPC");
                    }
                }
            }
        }
        // Queues the move with the location and mfCost stored by the last successful
        // TestCanLowCrawl.
        ww2t.scenario.QueueEvent(new WW2TRoutEvent(WW2TEvent.NON_BLOCKING, actor, routRule.originLocationRout, location, routRule.routingUnits, mfCost, true));
        phase.Test_UI(ww2t.guiActor);
    }

    public void Command_AskCanLowCrawl(string actor, string item)
    {
        ShowTooltip(actor, item);
    }
}
