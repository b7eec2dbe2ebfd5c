/*
 * Pauses movement after a moving stack spends movement factors, so the defender can respond. When
 * the event blocks, Block installs defensive first fire, throw-DC and pass rules on the current
 * phase once. In hotseat play it also installs a pass-to-other-player rule. It then makes the
 * defender the actor and enables the matching menu. Display lists the move type, origin and target
 * hexes, MF spent and the stack's units. Free removes the same rules, unblocks the event and
 * restores the previous actor. IsInitialized captures the moving stack and must run before
 * Display.
 */
using UnityEngine;

public class WW2TMFExpenditureInMovementPhaseEvent : WW2TEvent
{
    public string movementType;
    public int originLocationID;
    public int targetLocationID;
    public float mf;
    private PassRule passRule;
    private FirstFireRule defensiveFirstFireRule;
    private ThrowDCRule throwDCRule;
    private PassOtherPlayerRule passOtherPlayerRule;
    /// <summary>
    /// Set by AddRules so repeated Block calls do not add the rules again.
    /// </summary>
    private bool haveRulesBeenAdded;
    /// <summary>
    /// The scenario's last moving stack as of IsInitialized; Display lists its units.
    /// </summary>
    private MovingStack movingStack;

    public WW2TMFExpenditureInMovementPhaseEvent()
    {
    }

    public WW2TMFExpenditureInMovementPhaseEvent(bool isBlocking_, string previousActor_, string movementType_, Location originLocation_, Location targetLocation_, float mf_) : base(isBlocking_, previousActor_)
    {
        movementType = movementType_;
        originLocationID = originLocation_.id;
        targetLocationID = targetLocation_.id;
        mf = mf_;
        haveRulesBeenAdded = false;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        movingStack = ww2t.scenario.GetLastMovingStack();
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
            // The defender acts while this event blocks; Free puts previousActor back.
            ww2t.scenario.actor = ww2t.scenario.defender;
            // The flag tells the view whether the acting side is the one at this GUI.
            vM.Display("EnableEventMFExpenditureInMovementPhaseMenu", new object[]
            {
                ww2t.scenario.actor == ww2t.guiActor
            });
            vM.Display("ShowActivePlayerColor", null);
        }
    }

    private void AddRules()
    {
        defensiveFirstFireRule = new FirstFireRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(defensiveFirstFireRule);
        throwDCRule = new ThrowDCRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(throwDCRule);
        passRule = new PassRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(passRule);
        // The extra pass rule exists only in hotseat play. Free tests the same condition, so
        // adding and removing stay paired.
        if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT)
        {
            passOtherPlayerRule = new PassOtherPlayerRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
            ww2t.scenarioPlayer.GetCurrentPhase().AddRule(passOtherPlayerRule);
        }
        haveRulesBeenAdded = true;
    }

    public override void Free()
    {
        // Removes the rules that AddRules installed, in the same order.
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(defensiveFirstFireRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(throwDCRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(passRule);
        if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT)
        {
            ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(passOtherPlayerRule);
        }
        // The event is unblocked and previousActor restored before the refresh, so the refresh
        // sees the restored actor.
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    public override void Display()
    {
        if (isBlocking)
        {
            ViewEvent viewEvent = new ViewEvent(ww2t.map.GetLocationByID(targetLocationID));
            viewEvent.AddLine();
            // The movement type string passed to the constructor is shown as given.
            viewEvent.AddValue(movementType, Color.white);
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.attacker), Color.cyan);
            viewEvent.AddLine();
            Location originLocation = ww2t.map.GetLocationByID(originLocationID);
            Location targetLocation = ww2t.map.GetLocationByID(targetLocationID);
            viewEvent.AddValue("From/to Hex (Loc#)", Color.white);
            // Renders coordinates and IDs, for example "3,4 (#12) to 3,5 (#13)".
            viewEvent.AddValue(originLocation.hex.x + "," + originLocation.hex.y + " (#" + originLocation.id + ") to " + targetLocation.hex.x + "," + targetLocation.hex.y + " (#" + targetLocation.id + ")", Color.yellow);
            viewEvent.AddLine();
            viewEvent.AddValue(mf.ToString() + " MF spent", Color.yellow);
            viewEvent.AddLine();
            viewEvent.AddValue("Units");
            // Units come from the stack captured at initialization, not from a fresh lookup.
            foreach (Unit unit in movingStack.GetUnits())
            {
                viewEvent.AddValue(" #" + unit.id);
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
