/*
 * Runs a leader-led morale check and shows its outcome. IsInitialized must run first, because it
 * turns the stored leaderID back into the Leader. Display then picks the units to cover. With
 * ww2t.llmcMode set to LocationCheck, these are the leader's side's units in the leader's
 * location; in any other mode, they are the scenario's last moving stack. Units whose morale is
 * below the leader's go into a MoraleCheck, and its eliminated, reduced, broken and pinned counts
 * are shown in one event view. Free only refreshes the current phase.
 */
using System.Collections.Generic;
using UnityEngine;

public class WW2TLLMCEvent : WW2TEvent
{
    public int originLocationID;
    public int leaderID;
    private Location location;
    private Leader leader;

    public WW2TLLMCEvent()
    {
    }

    public WW2TLLMCEvent(bool isBlocking_, string previousActor_, Leader leader_) : base(isBlocking_, previousActor_)
    {
        // Only the ID is kept; IsInitialized resolves it to the Leader object that Display uses.
        leaderID = leader_.id;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        leader = (Leader)ww2t.scenario.GetCounterByID(leaderID);
        hasBeenDisplayed = false;
    }

    public override void Free()
    {
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    public override void Display()
    {
        List<Unit> checkedUnits = new List<Unit>();
        List<Unit> coveredUnits;
        if (ww2t.llmcMode == LLMCMode.LocationCheck)
        {
            coveredUnits = leader.location.GetUnits(leader.owner);
        }
        else
        {
            coveredUnits = ww2t.scenario.GetLastMovingStack().GetUnits();
        }
        foreach (Unit unit in coveredUnits)
        {
            // The comparison is strict, so equal morale is not checked. With a leader at 8 and
            // units at 7 and 8, only the 7 goes into the check.
            if (unit.GetMorale() < leader.GetMorale())
            {
                checkedUnits.Add(unit);
            }
        }
        // Only a negative leadership DRM counts, and it becomes positive: -2 gives 2, while 0 or
        // +1 gives 0.
        int drm = (leader.GetLeadershipDRM() >= 0) ? 0 : Mathf.Abs(leader.GetLeadershipDRM());
        // The counts shown below are read from this object right after it is constructed.
        MoraleCheck moraleCheck = new MoraleCheck(checkedUnits, drm, false);
        ViewEvent viewEvent = new ViewEvent(leader.location);
        viewEvent.AddLine();
        viewEvent.AddValue("LLMC");
        viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(leader.owner), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Units ");
        foreach (Unit unit in checkedUnits)
        {
            viewEvent.AddValue("#" + unit.id + " ");
        }
        viewEvent.AddLine();
        viewEvent.AddValue("KIA " + moraleCheck.unitsEliminated.ToString(), Color.red);
        viewEvent.AddValue("CR " + moraleCheck.unitsReduced.ToString(), Color.red);
        viewEvent.AddValue("Broken " + moraleCheck.unitsBroken.ToString(), Color.red);
        viewEvent.AddValue("Pinned " + moraleCheck.unitsPinned.ToString(), Color.red);
        ww2t.game.vM.Display("ShowEvent", new object[]
        {
            viewEvent
        });
        hasBeenDisplayed = true;
    }
}
