/*
 * Lets the sniper's owner give up the sniper attack and place the sniper on a highlighted hex
 * instead, building on PlaceSniperRule. TestInternal_UI runs the check on the Unity dispatcher and
 * waits for its result before updating the button. The command places the sniper, shows an event
 * and frees the pending event. Remove clears the highlights of both sides before the base removal.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class ForfeitAndPlaceSniperRule : PlaceSniperRule
{
    public ForfeitAndPlaceSniperRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_, ww2tEvent_)
    {
        priority = 160;
        ww2tEvent = ww2tEvent_;
    }

    public override bool TestInternal_UI(string actor)
    {
        // Blocks until the dispatched TestInternal returns its bool, so the button state matches
        // that result.
        var t = UnityThreadHelper.Dispatcher.Dispatch(() => TestInternal(actor));
        bool ok = t.Wait<bool>();
        if (ok)
        {
            UnityThreadHelper.Dispatcher.Dispatch(() => vM.Display("EnableButton", "Forfeit & Place Sniper"));
            tooltip = "Forfeit Sniper Attack and place Sniper on one of the highlighted hexes";
        }
        else
        {
            UnityThreadHelper.Dispatcher.Dispatch(() => vM.Display("DisableButton", "Forfeit & Place Sniper"));
        }
        return ok;
    }

    public void Command_ForfeitAndPlaceSniper(string actor)
    {
        if (Test(actor))
        {
            sniper.Place(hex.GetLocation());
            ViewEvent events = new ViewEvent(sniper.location);
            events.AddLine();
            events.AddValue("Sniper forfeited and placed");
            events.AddValue(ww2t.scenario.GetNationalityBySide(sniper.owner), Color.blue);
            events.AddLine();
            events.AddValue("To Hex " + sniper.location.hex.x + "," + sniper.location.hex.y);
            vM.Display("ShowEvent", events);
            vM.Log("Sniper Attack forfeited and Sniper placed");
            // Frees the event only after the sniper is placed.
            ww2tEvent.Free();
        }
        else
        {
            Log();
        }
    }

    public override void Remove()
    {
        // Clears highlighted hexes for both attacker and defender before the base removal.
        ClearTargetHexes(ww2t.scenario.attacker);
        ClearTargetHexes(ww2t.scenario.defender);
        base.Remove();
    }

    public void Command_AskCanForfeitAndPlaceSniper(string actor, string item)
    {
        ShowTooltip(actor, item);
    }
}
