/*
 * Assigns selected support weapons to one selected infantry counter during setup. Test walks the
 * actor's selected player counters, keeps at most one infantry and all the support weapons, and
 * requires all of them to share one setup area. Outside the setup phase, onboard infantry is
 * refused. Command_SetupAssignSW re-runs Test, then transfers each weapon to the infantry and
 * moves it to the infantry's location if it is elsewhere.
 */
using System.Collections.Generic;

public class SetupAssignSWRule : AbstractPhaseRule
{

    /// <summary>
    /// All selected support weapons in selection order; filled by Test and read by
    /// Command_SetupAssignSW.
    /// </summary>
    private List<SupportWeapon> assignedSWs;
    private Infantry infantry;
    /// <summary>
    /// Taken from the first counter seen, infantry or weapon; every later counter must match it.
    /// </summary>
    private SetupArea setupArea;

    public SetupAssignSWRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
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
            vM.Display("EnableButton", "Setup Assign Support Weapon");
            tooltip = "Select one or more SW and Infantry to assign to";
        }
        else
        {
            vM.Display("DisableButton", "Setup Assign Support Weapon");
        }
        return everything_is_ok;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        if (canDo)
        {
            List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters(actor, actor);

            // Rebuilt on every Test so nothing from an earlier selection remains.
            assignedSWs = new List<SupportWeapon>();
            infantry = null;
            setupArea = null;

            foreach (PlayerCounter playerCounter in playerCounters)
            {
                if (playerCounter.Is(typeof(Infantry)))
                {
                    // The onboard check is made only for infantry, not for the weapons.
                    if(ww2t.scenarioPlayer.GetCurrentPhase() != ww2t.scenarioPlayer.setupPhase && playerCounter.IsOnboard())
                    {
                        tooltip = Tooltip.TOOLTIP_SETUP_ONBOARD;
                        canDo = false;
                        break;
                    }
                    // A second infantry in the selection stops the check, because the weapons need
                    // one target.
                    if (infantry != null)
                    {
                        tooltip = Tooltip.TOOLTIP_SETUP_ASSIGN_SW_ONE_INFANTRY;
                        canDo = false;
                        break;
                    }
                    infantry = (Infantry)playerCounter;
                    if(setupArea == null)
                    {
                        setupArea = infantry.setupCondition.setupArea;
                    }
                    else if(infantry.setupCondition.setupArea != setupArea)
                    {
                        tooltip = Tooltip.TOOLTIP_SETUP_ASSIGN_SW_SETUP_AREA;
                        canDo = false;
                        break;
                    }
                }
                // A separate if, not else-if, so each counter is tested against both types.
                if (playerCounter.Is(typeof(SupportWeapon)))
                {
                    SupportWeapon sw = (SupportWeapon)playerCounter;
                    if (setupArea == null)
                    {
                        setupArea = sw.setupCondition.setupArea;
                    }
                    else if (sw.setupCondition.setupArea != setupArea)
                    {
                        tooltip = Tooltip.TOOLTIP_SETUP_ASSIGN_SW_SETUP_AREA;
                        canDo = false;
                        break;
                    }
                    assignedSWs.Add(sw);
                }
            }
        }

        if (canDo)
        {
            // Needs both sides of the assignment: one infantry and at least one weapon.
            if (infantry == null || assignedSWs.Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_SETUP_SELECT_ASSIGN_SW;
                canDo = false;
            }
        }
        return canDo;
    }

    public void Command_SetupAssignSW(string actor)
    {
        if(Test(actor))
        {
            foreach(SupportWeapon sw in assignedSWs)
            {
                // The transfer is done first, then the weapon is moved to the infantry's location
                // only when the two differ.
                sw.TransferFromInfantryToInfantry(infantry);
                if (sw.location != infantry.location)
                {
                    sw.SetLocation(infantry.location);
                }
            }
            vM.Log("SWs assigned");
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
    }

    public void Command_AskCanSetupAssignSW(string actor, string item)
    {
        ShowTooltip(actor, item);
    }

}
