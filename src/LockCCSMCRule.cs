/*
 * Lets a side lock its SMC status in an unresolved close combat at a selected location. The
 * location travels as a string id: the UI paths take the first selected location and send it
 * through ww2t.Do, and Command_LockCCSMC re-runs Test with that id before setting the actor's lock
 * flag. Test also hands the found CloseCombatAttack back through ref, so the command can report on
 * it and modify it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class LockCCSMCRule : AbstractPhaseRule
{
    public LockCCSMCRule(Phase phase_) : base(phase_)
    {
        priority = 100;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        CloseCombatAttack cca = null;
        // Only the first selected location counts; with none, the id stays empty and Test rejects
        // it as not a close combat location.
        List<Location> locations = ww2t.selection.GetLocations(ww2t.guiActor);
        string locationID = string.Empty;
        if (locations.Count > 0)
        {
            locationID = locations[0].id.ToString();
        }

        bool ok = Test(actor, locationID, ref cca);
        if (ok)
        {
            vM.Display("EnableButton", "Lock Leader");
            tooltip = "Lock SMC status";
        }
        else
        {
            vM.Display("DisableButton", "Lock Leader");
        }
        return ok;
    }

    public bool Test(string actor, string locationID, ref CloseCombatAttack ccA)
    {
        canDo = base.Test(actor);
        Location location = null;

        if (canDo)
        {
            if (locationID != string.Empty)
            {
                // An empty id skips parsing and leaves location null.
                location = ww2t.map.GetLocationByID(int.Parse(locationID));
            }

            if (location == null || !ww2t.scenario.IsCloseCombatAttackLocation(location))
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
                canDo = false;
            }
        }

        if (canDo)
        {
            // A close combat attack exists here because the location passed the check above. The
            // checks then run in order: already resolved, already submitted by the actor's side,
            // and finally already locked for that side.
            ccA = ww2t.scenario.GetCloseCombatAttack(location);
            if (ccA.isResolved)
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
                canDo = false;
            }
            else if (actor == ww2t.scenario.attacker && ccA.isSubmittedByAttacker)
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
                canDo = false;
            }
            else if (actor == ww2t.scenario.defender && ccA.isSubmittedByDefender)
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
                canDo = false;
            }

            if (canDo)
            {
                if (actor == ww2t.scenario.attacker)
                {
                    if (ccA.attackerSMCLocked)
                    {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_SMC_ALREADY_LOCKED;
                        canDo = false;
                    }
                }
                else if (actor == ww2t.scenario.defender)
                {
                    if (ccA.defenderSMCLocked)
                    {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_SMC_ALREADY_LOCKED;
                        canDo = false;
                    }
                }
            }
        }

        return canDo;
    }

    public void Command_LockCCSMC_UI(string actor)
    {
        List<Location> locations = ww2t.selection.GetLocations(ww2t.guiActor);
        string locationID = string.Empty;
        if (locations.Count > 0)
        {
            locationID = locations[0].id.ToString();
        }
        // Routes the command through ww2t.Do with the location id, so Command_LockCCSMC receives
        // the same id that Test_UI checked.
        ww2t.Do(actor, "LockCCSMC", locationID);
    }

    public void Command_LockCCSMC(string actor, string locationID)
    {
        CloseCombatAttack cca = null;
        // Re-tests with the passed id, so a close combat that was resolved, submitted or locked in
        // the meantime is rejected.
        if (Test(actor, locationID, ref cca))
        {
            ViewEvent events = new ViewEvent();
            events.AddLocation(cca.location);
            events.AddLine();
            events.AddValue("SMC locked", Color.black);
            events.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
            events.AddLine();
            events.AddValue("CC/Melee location #" + cca.location.id, Color.black);
            vM.Display("ShowEvent", events);

            // Only the lock flag of the actor's own side is set.
            if (actor == ww2t.scenario.attacker)
            {
                cca.attackerSMCLocked = true;
            }
            else if (actor == ww2t.scenario.defender)
            {
                cca.defenderSMCLocked = true;
            }

            vM.Log("SMC locked");

            // Re-evaluates the phase after locking, so the Lock Leader button is disabled for this
            // side.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
    }

    public void Command_AskCanLockCCSMC(string actor, string item)
    {
        ShowTooltip(actor, item);
    }
}
