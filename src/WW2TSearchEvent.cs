/*
 * Presents a search roll made by the last moving stack and holds play until the search is
 * performed. The constructor records the dr, drm, final dr and the count of searchable hexes
 * besides the stack's own. IsInitialized captures the last moving stack, which GetMovingStack
 * exposes to other code. When the event blocks, Block adds a PerformSearchRule to the current
 * phase once and enables the search menu for the current actor. Display shows the roll and the
 * units. Free removes the rule, unblocks the event and restores the previous actor.
 */
using UnityEngine;

public class WW2TSearchEvent : WW2TEvent
{
    public int originLocationID;
    public int searchableHexesOtherThanOwn;
    public int originalDr;
    public int drm;
    public int finalDr;
    private PerformSearchRule performSearchRule;
    private bool haveRulesBeenAdded;
    private MovingStack movingStack;

    public WW2TSearchEvent()
    {
    }

    /// <summary>
    /// The parameter order is dr, then final dr, then drm, which differs from the field order.
    /// </summary>
    public WW2TSearchEvent(bool isBlocking_, string previousActor_, Location originLocation_, int searchableHexesOtherThanOwn_, int originalDr_, int finalDr_, int drm_) : base(isBlocking_, previousActor_)
    {
        originLocationID = originLocation_.id;
        originalDr = originalDr_;
        finalDr = finalDr_;
        drm = drm_;
        searchableHexesOtherThanOwn = searchableHexesOtherThanOwn_;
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
            // The actor is left as it is; the flag only says whether that actor is at this GUI.
            vM.Display("EnableEventSearchMenu", new object[]
            {
                ww2t.scenario.actor == ww2t.guiActor
            });
        }
    }

    private void AddRules()
    {
        performSearchRule = new PerformSearchRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(performSearchRule);
        haveRulesBeenAdded = true;
    }

    public override void Free()
    {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(performSearchRule);
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    /// <summary>
    /// Returns the stack captured in IsInitialized, which is null before that call.
    /// </summary>
    public MovingStack GetMovingStack()
    {
        return movingStack;
    }

    public override void Display()
    {
        if (isBlocking)
        {
            ViewEvent viewEvent = new ViewEvent(ww2t.map.GetLocationByID(originLocationID));
            viewEvent.AddLine();
            viewEvent.AddValue("Search for concealed Units (1 MF)", Color.white);
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.attacker), Color.blue);
            viewEvent.AddLine();
            // Renders for example "dr 3 + 1 (drm) = 4", using the stored values as given.
            viewEvent.AddValue("dr " + originalDr + " + " + drm + " (drm) = " + finalDr);
            viewEvent.AddLine();
            // The occupied hex is not in the count and is added only as text.
            viewEvent.AddValue("Searchable Hexes: " + searchableHexesOtherThanOwn + " + occupied Hex");
            viewEvent.AddLine();
            viewEvent.AddValue("Units");
            foreach (Unit unit in movingStack.GetUnits())
            {
                viewEvent.AddValue(" #" + unit.id);
            }
            ww2t.game.vM.Display("ShowEventColored", new object[]
            {
                viewEvent,
                Color.red
            });
            // Set only when blocking; a non-blocking event leaves hasBeenDisplayed false.
            hasBeenDisplayed = true;
        }
    }
}
