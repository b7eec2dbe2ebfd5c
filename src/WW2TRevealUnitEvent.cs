/*
 * Lets a side decide whether to reveal its units in order to unconceal an enemy unit. The
 * constructor keeps both the live objects and their IDs. The object fields are XmlIgnore, so
 * IsInitialized rebuilds them from the IDs when they are null. When the event blocks, Block adds
 * reveal and don't-reveal rules to the current phase once and makes revealingActor the actor.
 * Display lists the revealable units and sets canReveal on each. Free clears those flags, removes
 * the rules, unblocks the event and restores the previous actor.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class WW2TRevealUnitEvent : WW2TEvent
{
    public int locationID;
    /// <summary>
    /// Serializable copy of revealableUnits, used to rebuild that list.
    /// </summary>
    public List<int> unitIDs;
    public string revealingActor;
    public int unitToUnconcealID;
    /// <summary>
    /// Not serialized; rebuilt from unitIDs in IsInitialized when null.
    /// </summary>
    [XmlIgnore]
    public List<Unit> revealableUnits;
    [XmlIgnore]
    public Unit unitToUnconceal;
    private DontRevealUnitRule dontRevealUnitRule;
    private RevealUnitRule revealUnitRule;
    private bool haveRulesBeenAdded;

    public WW2TRevealUnitEvent()
    {
    }

    public WW2TRevealUnitEvent(bool isBlocking_, string previousActor_, string revealingActor_, Location location_, Unit unitToUnconceal_, List<Unit> revealableUnits_) : base(isBlocking_, previousActor_)
    {
        haveRulesBeenAdded = false;
        revealingActor = revealingActor_;
        locationID = location_.id;
        unitIDs = new List<int>();
        foreach (Unit unit in revealableUnits_)
        {
            unitIDs.Add(unit.id);
        }
        revealableUnits = revealableUnits_;
        unitToUnconcealID = unitToUnconceal_.id;
        unitToUnconceal = unitToUnconceal_;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        // The full constructor always assigns this list, so null here means the event was made
        // with the parameterless constructor.
        if (revealableUnits == null)
        {
            revealableUnits = new List<Unit>();
            foreach (int id in unitIDs)
            {
                revealableUnits.Add((Unit)ww2t.scenario.GetCounterByID(id));
            }
        }
        if (unitToUnconceal == null)
        {
            unitToUnconceal = (Unit)ww2t.scenario.GetCounterByID(unitToUnconcealID);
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
            // The revealing side acts while the event blocks, which need not be previousActor.
            ww2t.scenario.actor = revealingActor;
            vM.Display("EnableEventRevealUnit", new object[]
            {
                ww2t.scenario.actor == ww2t.guiActor
            });
            vM.Display("ShowActivePlayerColor", null);
        }
    }

    private void AddRules()
    {
        dontRevealUnitRule = new DontRevealUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(dontRevealUnitRule);
        revealUnitRule = new RevealUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(revealUnitRule);
        haveRulesBeenAdded = true;
    }

    public override void Free()
    {
        // Clears the canReveal flags that Display set, refreshing each unit so its shown state
        // follows.
        foreach (Unit unit in revealableUnits)
        {
            unit.canReveal = false;
            unit.Refresh();
        }
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(dontRevealUnitRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(revealUnitRule);
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    public override void Display()
    {
        if (isBlocking)
        {
            ViewEvent viewEvent = new ViewEvent(ww2t.map.GetLocationByID(locationID));
            viewEvent.AddLine();
            viewEvent.AddValue("Reveal Unit temp.", Color.white);
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(revealingActor), Color.cyan);
            viewEvent.AddLine();
            viewEvent.AddValue("To unconceal Enemy Unit # " + unitToUnconceal.id + " in Loc #" + locationID, Color.yellow);
            viewEvent.AddLine();
            viewEvent.AddValue("Units");
            foreach (Unit unit in revealableUnits)
            {
                viewEvent.AddValue(" #" + unit.id);
                // The flag holds only from Display until Free clears it.
                unit.canReveal = true;
                unit.Refresh();
            }
            ww2t.game.vM.Display("ShowEventColored", new object[]
            {
                viewEvent,
                Color.red
            });
        }
        hasBeenDisplayed = true;
    }
}
