/*
 * Places the actor's selected units, with their support weapons, in one selected location of their
 * setup area, and keeps the area's concealment points in step. Test requires a single location
 * inside a setup area that matches every unit's setupAreaID. It then works out whether the move
 * splits concealed units from concealed units left behind, which costs a point, or joins concealed
 * units already at the target, which gains one. It also checks stacking. Command_SetupUnit re-runs
 * Test and applies the stored units, location, area and point flags.
 */
using System;
using System.Collections.Generic;

public class SetupUnitRule : AbstractPhaseRule
{

    /// <summary>
    /// Selected units in selection order; filled by Test and moved by Command_SetupUnit.
    /// </summary>
    private List<Unit> units;
    private Location location;
    private SetupArea setupArea;
    /// <summary>
    /// True when a concealed unit leaves a location where a concealed unit of the actor stays
    /// behind.
    /// </summary>
    private bool subtractConcealmentPoint;
    private bool addConcealmentPoint;

    public SetupUnitRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 160;
        ww2tEvent = ww2tEvent_;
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
            vM.Display("EnableButton", "Setup Unit");
            tooltip = "Setup Unit in designated Location";
        }
        else
        {
            vM.Display("DisableButton", "Setup Unit");
        }
        return everything_is_ok;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        
        if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_SELECT_COUNTERS_TO_SETUP;
            canDo = false;
        }

        if (canDo && ww2t.selection.GetLocations(actor).Count != 1)
        {
            tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_TO_SETUP;
            canDo = false;
        }

        // Cleared before the checks, so a failed Test leaves no setup area from an earlier call.
        setupArea = null;

        if (canDo)
        {
            // Exactly one location is selected here, so index 0 is that location.
            location = ww2t.selection.GetLocations(actor)[0];
            setupArea = ww2t.selection.GetSetupArea(actor);

            if (setupArea == null)
            {
                tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_IN_SETUP_AREA;
                canDo = false;
            }
        }

        StackingLimit movingStackingLimit;
        bool movingContainsConcealedUnit = false;

        if (canDo)
        {
            units = new List<Unit>();

            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
            {
                // Each unit must belong to the setup area of the chosen location.
                if (unit.setupCondition.setupAreaID != setupArea.id)
                {
                    tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_IN_VALID_SETUP_AREA;
                    canDo = false;
                    break;
                }
                if (ww2t.scenarioPlayer.GetCurrentPhase() != ww2t.scenarioPlayer.setupPhase && unit.IsOnboard())
                {
                    tooltip = Tooltip.TOOLTIP_SETUP_ONBOARD;
                    canDo = false;
                    break;
                }
                units.Add(unit);
                // Records whether any moving unit is concealed.
                if (!movingContainsConcealedUnit && unit.IsConcealed())
                {
                    movingContainsConcealedUnit = true;
                }
            }
        }

        bool permanentContainsConcealedUnit = false;
        if (canDo)
        {
            // Looks for a concealed unit that stays behind in any moving unit's current location.
            // The break ends only the inner loop, and the flag stays true.
            foreach (Unit movingUnit in units)
            {
                foreach (Unit unitInLocation in movingUnit.location.GetUnits(actor))
                {
                    if (!units.Contains(unitInLocation))
                    {
                        if (unitInLocation.IsConcealed())
                        {
                            permanentContainsConcealedUnit = true;
                            break;
                        }
                    }
                }
            }
        }

        subtractConcealmentPoint = false;
        if (canDo && (movingContainsConcealedUnit && permanentContainsConcealedUnit))
        {
            // CONCEALMENT (19): reduce when splitting concealed and unconcealed
            subtractConcealmentPoint = true;
        }

        // A concealed moving unit joining a concealed friendly unit already at the target location
        // earns a point. If a point would be both added and subtracted, the two cancel in
        // Command_SetupUnit.
        addConcealmentPoint = false;
        if (canDo && movingContainsConcealedUnit)
        {
            foreach (Unit unit in location.GetUnits(actor))
            {
                if (unit.IsConcealed())
                {
                    addConcealmentPoint = true;
                    break;
                }
            }
        }

        // Splitting concealment with 0 points left is refused, unless a point is also earned here,
        // because the two then cancel.
        if (subtractConcealmentPoint && setupArea.concealmentPoints == 0 && !addConcealmentPoint)
        {
            tooltip = Tooltip.TOOLTIP_SETUP_SPLIT_CONCEALED;
            canDo = false;
        }

        if(canDo)
        {
            // The target location's stacking limit must still hold once all moving units are
            // added.
            movingStackingLimit = location.stackingLimit;
            if(movingStackingLimit.WouldBeOverstackedWhenAdded(units))
            {
                tooltip = Tooltip.TOOLTIP_SETUP_OVERSTACKED;
                canDo = false;
            }
        }

        return canDo;
    }

    public void Command_SetupUnit(string actor)
    {
        if (Test(actor))
        {
            foreach (Unit unit in units)
            {
                // Each infantry's support weapons are moved along with it.
                unit.SetLocation(location);
                if (unit.Is(typeof(Infantry)))
                {
                    Infantry infantry = (Infantry)unit;
                    foreach(SupportWeapon sw in infantry.supportWeapons)
                    {
                        sw.SetLocation(location);
                    }
                }
            }

            // Both flags true leaves the points unchanged; only one flag true changes them by 1
            // and refreshes the area.
            if (subtractConcealmentPoint && !addConcealmentPoint)
            {
                setupArea.concealmentPoints -= 1;
                setupArea.Refresh();
            }
            if (addConcealmentPoint && !subtractConcealmentPoint)
            {
                setupArea.concealmentPoints += 1;
                setupArea.Refresh();
            }

            // The counter inspection is refreshed only when the actor is the one at this GUI.
            if(actor == ww2t.guiActor)
            {
                ww2t.inspection.InspectPlayerCountersNew(ww2t.selection.GetHex(actor));
            }
            vM.Log("Units changed Setup location");
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
    }

    public void Command_AskCanSetupUnit(string actor, string item)
    {
        ShowTooltip(actor, item);
    }

}
