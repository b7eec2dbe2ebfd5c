/*
 * Lets a side commit the covered arc of the support weapon held by the event this rule was built
 * with. Test adds a check that the weapon's covered arc is valid to the base check, and Test_UI
 * turns the result into the enabled or disabled Commit CA button. Command_CommitCA re-runs Test,
 * shows a summary at the weapon's location and frees the event, or logs when the test fails.
 */
using UnityEngine;

public class CommitCARule : AbstractPhaseRule {
  private WW2TSetSWCoveredArcEvent setSWCAEvent;

  public CommitCARule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)  {
    priority = 160;
    setSWCAEvent = (WW2TSetSWCoveredArcEvent)ww2tEvent_;
  }

  public override bool Test_UI(string actor) {
    bool canDo = Test(actor);
    if(canDo) {
      vM.Display("EnableButton", "Commit CA");
      tooltip = "Commit CA";
    } else {
      vM.Display("DisableButton", "Commit CA");
    }  
    return canDo;    
  }
  
  public override bool Test(string actor) {
    canDo = base.Test(actor);
    if(canDo && !setSWCAEvent.sw.coveredArc.isValid) {
      tooltip = Tooltip.TOOLTIP_CA_NOT_VALID;
      canDo = false;
    }       
    return canDo;
  }
  
  public override bool IsAnyEventBlocking() {
    // Only this rule's own covered-arc event is let through; any other blocking event blocks the
    // commit.
    if(ww2t.scenarioPlayer.GetBlockingEvent() == setSWCAEvent) { //blocking event belongs to the play(er), so event type combination is not blocking
      return false;
    }
    return true;
  }
  
  public void Command_CommitCA(string actor) {
    if(Test(actor)) {
      ViewEvent viewEvent = new ViewEvent(setSWCAEvent.sw.location);

      viewEvent.AddLine();        
      viewEvent.AddValue("Covered Arc Set");
      viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
      viewEvent.AddLine();              
      viewEvent.AddValue("Support Weapon # " + setSWCAEvent.sw.id + " in Loc #" + setSWCAEvent.sw.location.id);
      ww2t.game.vM.Display("ShowEvent", viewEvent);

      setSWCAEvent.Free();

    } else {
      Log();  
    }  
  }

  public void Command_AskCanCommitCA(string actor, string item) {
    ShowTooltip(actor, item);
  } 
}
