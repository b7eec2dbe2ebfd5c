/*
 * Pauses play so a side can place its sniper. The event is built with the placing side only and
 * works out the opposing side in IsInitialized. When the event blocks, Block adds a place-sniper
 * rule and a commit rule to the current phase once and makes the placing side the actor. Display
 * shows a prompt anchored at hex 0,0. Free removes both rules and unblocks the event, but unlike
 * the other events here it neither restores an actor nor refreshes the phase.
 */
using System.Xml.Serialization;
using UnityEngine;

public class WW2TSetupSniperEvent : WW2TEvent
{
    public string againstSide;
    public string bySide;
    [XmlIgnore]
    public PlaceSniperRule placeSniperRule;
    private CommitSniperPlacementRule commitSniperPlacementRule;
    private bool haveRulesBeenAdded;

    public WW2TSetupSniperEvent()
    {
    }

    public WW2TSetupSniperEvent(bool isBlocking_, string bySide_) : base(isBlocking_, string.Empty)
    {
        bySide = bySide_;
        haveRulesBeenAdded = false;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        // Derived from bySide each time the event is initialized rather than stored by the
        // constructor.
        againstSide = ww2t.scenario.GetOtherSide(bySide);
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
            ww2t.scenario.actor = bySide;
            // The menu flag compares bySide directly with the GUI actor, which is the same side
            // set just above.
            vM.Display("EnableEventSetupSniperMenu", new object[]
            {
                bySide == ww2t.guiActor
            });
            vM.Display("ShowActivePlayerColor", null);
        }
    }

    private void AddRules()
    {
        placeSniperRule = new PlaceSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(placeSniperRule);
        commitSniperPlacementRule = new CommitSniperPlacementRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(commitSniperPlacementRule);
        haveRulesBeenAdded = true;
    }

    public override void Free()
    {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(placeSniperRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(commitSniperPlacementRule);
        ww2t.scenarioPlayer.UnblockEvent(this);
    }

    public override void Display()
    {
        // Anchored at the location of hex 0,0, not at any unit or sniper location.
        ViewEvent viewEvent = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());
        viewEvent.AddLine();
        viewEvent.AddValue("Place Sniper", Color.white);
        viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(bySide), Color.cyan);
        viewEvent.AddLine();
        viewEvent.AddValue("Commit to continue", Color.yellow);
        ww2t.game.vM.Display("ShowEventColored", new object[]
        {
            viewEvent,
            Color.red
        });
        // Set unconditionally, since Display does not check isBlocking.
        hasBeenDisplayed = true;
    }
}
