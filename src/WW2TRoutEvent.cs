/*
 * Carries out a rout or a low crawl of a group of units to a destination location. Display builds
 * a moving stack from the routing units at the origin and moves each unit, then the stack. A full
 * rout that ends in open ground then checks each infantry unit for interdiction. An interdicted
 * unit takes a morale check. Display then syncs the stack with routingUnits, refreshes inspection
 * and clears the actor's location selections. IsInitialized rebuilds both locations, and the unit
 * list when it is null, from the stored IDs.
 */
using System.Collections.Generic;
using UnityEngine;

public class WW2TRoutEvent : WW2TEvent
{
    public int originLocationID;
    public int locationID;
    public string actor;
    public List<int> routingUnitIDs;
    public float mfCost;
    public bool isLowCrawl;
    private Location originLocation;
    private Location location;
    private List<Unit> routingUnits;

    public WW2TRoutEvent()
    {
    }

    public WW2TRoutEvent(bool isBlocking_, string previousActor_, Location originLocation_, Location location_, List<Unit> routingUnits_, float mfCost_, bool isLowCrawl_) : base(isBlocking_, previousActor_)
    {
        originLocationID = originLocation_.id;
        locationID = location_.id;
        // The routing side is the one passed as previousActor. It decides the enemy side and
        // whether inspection follows the GUI player.
        actor = previousActor_;
        routingUnits = routingUnits_;
        isLowCrawl = isLowCrawl_;
        mfCost = mfCost_;
        routingUnitIDs = new List<int>();
        foreach (Unit unit in routingUnits)
        {
            routingUnitIDs.Add(unit.id);
        }
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        originLocation = ww2t.map.GetLocationByID(originLocationID);
        location = ww2t.map.GetLocationByID(locationID);
        // The full constructor sets routingUnits, so this rebuild runs only for an event made with
        // the parameterless constructor.
        if (routingUnits == null)
        {
            routingUnits = new List<Unit>();
            foreach (int id in routingUnitIDs)
            {
                routingUnits.Add((Unit)ww2t.scenario.GetCounterByID(id));
            }
        }
    }

    public override void Free()
    {
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    public override void Display()
    {
        MovingStackQuery movingStackQuery = ww2t.scenario.QueryMovingStack(routingUnits);
        MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, routingUnits, originLocation);
        // Each unit is moved first, then the stack itself, with the same cost and destination.
        foreach (Unit unit in movingStack.GetUnits())
        {
            if (isLowCrawl)
            {
                unit.LowCrawl(mfCost, location);
            }
            else
            {
                unit.Rout(mfCost, location);
            }
        }
        if (isLowCrawl)
        {
            movingStack.LowCrawl(location, mfCost);
        }
        else
        {
            movingStack.Rout(location, mfCost);
        }
        if (!isLowCrawl)
        {
            // A rout resets the leader check mode to None; a low crawl leaves it unchanged.
            ww2t.llmcMode = LLMCMode.None;
            string enemySide = (actor == ww2t.scenario.attacker) ? ww2t.scenario.defender : ww2t.scenario.attacker;
            // Interdiction is checked only when the stack's last location counts as open ground
            // for movement.
            if (movingStack.GetLastLocation().hex.IsOpenGroundForMovement())
            {
                foreach (Unit unit in movingStack.GetUnits())
                {
                    // IsInterdicted is evaluated before the Infantry test, so it runs for every
                    // unit in the stack.
                    if (IsInterdicted(unit, enemySide) && unit.Is(typeof(Infantry)))
                    {
                        ViewEvent viewEvent = new ViewEvent(unit.location);
                        viewEvent.AddLine();
                        viewEvent.AddValue("Interdiction!");
                        viewEvent.AddValue(enemySide, Color.blue);
                        viewEvent.AddLine();
                        vM.Log("Infantry is interdicted in Open Ground, must pass NMC");
                        // Normal morale check with no modifier.
                        MoraleCheckResult moraleCheckResult = unit.MoraleCheck(0);
                        viewEvent.AddValue("MC original/final DR " + moraleCheckResult.originalDR + "/" + moraleCheckResult.finalDR);
                        viewEvent.AddLine();
                        // A final DR equal to the unit's broken morale pins it. Otherwise the unit
                        // is reported as casualty reduced only if it is KIA or can no longer be
                        // found by ID.
                        if (moraleCheckResult.finalDR == unit.brokenMorale)
                        {
                            unit.isPinned = true;
                            unit.Refresh();
                            viewEvent.AddValue("Unit #" + unit.id + " is Pinned");
                        }
                        else if (unit.isKIA || ww2t.GetCounterByID(unit.id) == null)
                        {
                            viewEvent.AddValue("Unit #" + unit.id + " suffers Casualty Reduction");
                        }
                        ww2t.game.vM.Display("ShowEvent", new object[]
                        {
                            viewEvent
                        });
                    }
                }
            }
        }
        movingStack.SyncUnits(routingUnits);
        // Inspection jumps to the destination hex only when the GUI player routed; otherwise it is
        // just refreshed.
        if (actor == ww2t.guiActor)
        {
            ww2t.inspection.InspectPlayerCountersNew(location.hex);
        }
        else
        {
            ww2t.inspection.Refresh();
        }
        ww2t.selection.DeselectAllLocations(actor);
        hasBeenDisplayed = true;
    }

    /// <summary>
    /// Returns true at the first unbroken infantry unit among those GetListOfUnitsInLOSOf gives
    /// back that has hindrance-free LOS to the unit and is within range; otherwise it returns
    /// false.
    /// </summary>
    private bool IsInterdicted(Unit unit, string enemySide)
    {
        bool result = false;
        foreach (Unit interdictor in ww2t.scenario.GetListOfUnitsInLOSOf(unit))
        {
            if (!interdictor.isBroken)
            {
                LineOfSight lineOfSight = new LineOfSight(ww2t, interdictor.location, unit.location);
                // LOS must exist with a hindrance DRM of exactly 0, and the interdictor must be
                // infantry.
                if (lineOfSight.hasLOS && lineOfSight.hindranceDRM == 0f && interdictor.Is(typeof(Infantry)))
                {
                    Infantry infantry = (Infantry)interdictor;
                    // Range is the larger of the unit's own range, counted for an MMC only, and
                    // its longest functioning support weapon range. An MMC with range 4 and a
                    // weapon with range 8 gives 8. A non-MMC without weapons stays at 0.
                    float range = 0f;
                    if (infantry.Is(typeof(MMC)))
                    {
                        MMC mmc = (MMC)infantry;
                        range = mmc.range;
                    }
                    foreach (SupportWeapon supportWeapon in infantry.GetFunctioningSupportWeapons())
                    {
                        if (supportWeapon.GetRange() > range)
                        {
                            range = supportWeapon.GetRange();
                        }
                    }
                    // Inclusive, so a target exactly at range is interdicted.
                    if (interdictor.hex.DistanceFrom(unit.hex) <= range)
                    {
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }
}
