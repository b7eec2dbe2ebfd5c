/*
 * Asks a side to set the covered arc of a support weapon over the locations it has just attacked.
 * The constructor records the weapon and the attacked locations both as objects and as IDs. The
 * weapon field is XmlIgnore and the location list is private, so IsInitialized rebuilds them from
 * the IDs when null. When the event blocks, Block adds turn and commit rules once and makes the
 * stored actor act. Display shows the weapon and the covered locations; Free removes the rules,
 * unblocks the event and restores the previous actor.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class WW2TSetSWCoveredArcEvent : WW2TEvent
{
    public string actor;
    public int swID;
    public List<int> coveredLocationIDs;
    private TurnCARule turnCARule;
    private CommitCARule commitCARule;
    private bool haveRulesBeenAdded;
    [XmlIgnore]
    public SupportWeapon sw;
    private List<Location> coveredLocations;

    public WW2TSetSWCoveredArcEvent()
    {
    }

    public WW2TSetSWCoveredArcEvent(bool isBlocking_, string previousActor_, SupportWeapon sw_, Dictionary<Location, FireAttackTargetLocation> attackedLocations_) : base(isBlocking_, previousActor_)
    {
        haveRulesBeenAdded = false;
        // The side that sets the arc is the one acting when the event was created.
        actor = previousActor_;
        sw = sw_;
        swID = sw.id;
        coveredLocations = new List<Location>();
        coveredLocationIDs = new List<int>();
        // Only the dictionary's keys are kept, in its enumeration order; the
        // FireAttackTargetLocation values are not used.
        foreach (KeyValuePair<Location, FireAttackTargetLocation> keyValuePair in attackedLocations_)
        {
            coveredLocations.Add(keyValuePair.Key);
            coveredLocationIDs.Add(keyValuePair.Key.id);
        }
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        if (sw == null)
        {
            sw = (SupportWeapon)ww2t.scenario.GetCounterByID(swID);
        }
        // The full constructor always creates this list, so null means the event was made with the
        // parameterless constructor.
        if (coveredLocations == null)
        {
            coveredLocations = new List<Location>();
            foreach (int id in coveredLocationIDs)
            {
                coveredLocations.Add(ww2t.map.GetLocationByID(id));
            }
        }
        hasBeenDisplayed = false;
    }

    public override void Block()
    {
        if (isBlocking)
        {
            if (!haveRulesBeenAdded)
            {
                AddRules();
            }
            // Restores the stored actor, since another event may have changed ww2t.scenario.actor
            // since creation.
            ww2t.scenario.actor = actor;
            vM.Display("EnableEventSetSWCoveredArc", new object[]
            {
                ww2t.scenario.actor == ww2t.guiActor
            });
            vM.Display("ShowActivePlayerColor", null);
        }
    }

    private void AddRules()
    {
        turnCARule = new TurnCARule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(turnCARule);
        commitCARule = new CommitCARule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(commitCARule);
        haveRulesBeenAdded = true;
    }

    public override void Free()
    {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(turnCARule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(commitCARule);
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    public override void Display()
    {
        if (isBlocking)
        {
            // The view is anchored on the first covered location, so coveredLocationIDs must not
            // be empty or the indexer throws.
            ViewEvent viewEvent = new ViewEvent(ww2t.map.GetLocationByID(coveredLocationIDs[0]));
            viewEvent.AddLine();
            viewEvent.AddValue("Set Covered Arc", Color.white);
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.cyan);
            viewEvent.AddLine();
            // The weapon's current location is shown, read from sw rather than stored in the
            // event.
            viewEvent.AddValue("Support Weapon # " + sw.id + " in Loc #" + sw.location.id, Color.yellow);
            viewEvent.AddLine();
            viewEvent.AddValue("So it covers the target Locations(s)");
            foreach (Location location in coveredLocations)
            {
                viewEvent.AddValue(" #" + location.id);
            }
            ww2t.game.vM.Display("ShowEventColored", new object[]
            {
                viewEvent,
                Color.red
            });
            hasBeenDisplayed = true;
        }
        hasBeenDisplayed = true;
    }
}
