/*
 * Runs a leader-led pin/task check and shows how many units were pinned. Units are chosen as in
 * the LLMC event. In LocationCheck mode, these are the leader's side's units in its location;
 * otherwise, they are the last moving stack. Only units with morale below the leader's are passed
 * to a PinTaskCheck. IsInitialized resolves the leader from leaderID and must come before Display.
 */
using System.Collections.Generic;
using UnityEngine;

public class WW2TLLTCEvent : WW2TEvent
{
    public int originLocationID;
    public int leaderID;
    private Location location;
    private Leader leader;

    public WW2TLLTCEvent()
    {
    }

    public WW2TLLTCEvent(bool isBlocking_, string previousActor_, Leader leader_) : base(isBlocking_, previousActor_)
    {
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
            // Any mode other than LocationCheck, None included, falls back to the scenario's last
            // moving stack.
            coveredUnits = ww2t.scenario.GetLastMovingStack().GetUnits();
        }
        foreach (Unit unit in coveredUnits)
        {
            // The comparison is strict: a unit at the leader's morale is left out.
            if (unit.GetMorale() < leader.GetMorale())
            {
                checkedUnits.Add(unit);
            }
        }
        // A negative DRM is turned into its absolute value, for example -1 gives 1, and a zero or
        // positive DRM gives 0.
        int drm = (leader.GetLeadershipDRM() >= 0) ? 0 : Mathf.Abs(leader.GetLeadershipDRM());
        PinTaskCheck pinTaskCheck = new PinTaskCheck(checkedUnits, drm, false);
        ViewEvent viewEvent = new ViewEvent(leader.location);
        viewEvent.AddLine();
        viewEvent.AddValue("LLTC");
        viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(leader.owner), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Units ");
        foreach (Unit unit in checkedUnits)
        {
            viewEvent.AddValue("#" + unit.id + " ");
        }
        viewEvent.AddLine();
        // Unlike the morale check, only the pinned count is reported.
        viewEvent.AddValue("Pinned " + pinTaskCheck.unitsPinned.ToString(), Color.red);
        ww2t.game.vM.Display("ShowEvent", new object[]
        {
            viewEvent
        });
        hasBeenDisplayed = true;
    }
}
