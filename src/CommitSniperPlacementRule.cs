/*
 * Ends a side's sniper placement. Test adds a check that the actor's sniper, if it has one, has
 * been placed. The command clears the placement rule's target hexes, shows a summary and frees the
 * event. If the setupFirst side committed, the turn passes to the other side with a new blocking
 * sniper event; otherwise the actor becomes both sides, and every onboard unit flagged as
 * concealed during setup is revealed.
 */
using UnityEngine;

public class CommitSniperPlacementRule : AbstractPhaseRule {
  private WW2TSetupSniperEvent setupSniperEvent;
  
  public CommitSniperPlacementRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)  {
    priority = 160;
    setupSniperEvent = (WW2TSetupSniperEvent)ww2tEvent_;
  }

  public override bool Test_UI(string actor) {
    bool canDo = Test(actor);
    if(canDo) {
      vM.Display("EnableButton", "Commit Sniper");
      tooltip = "Commit Sniper placement";
    } else {
      vM.Display("DisableButton", "Commit Sniper");
    }     
    return canDo;       
  }

  public override bool Test(string actor) {
    canDo = base.Test(actor);
    if(canDo) {   
      Sniper sniper = ww2t.scenario.GetSniper(actor);
      // A side with no sniper can commit at once; only an unplaced sniper blocks.
      if(sniper != null && !sniper.isPlaced) {
        tooltip = Tooltip.TOOLTIP_SETUP_SNIPER_MUST_PLACE;
        canDo = false;
      }
    }     
    return canDo;
  }
  
  public override bool IsAnyEventBlocking() {
    if(ww2t.scenarioPlayer.GetBlockingEvent() == setupSniperEvent) { //blocking event belongs to the play(er), so event type combination is not blocking
      return false;
    }
    return true;
  }
  
  public void Command_CommitSniperPlacement(string actor) {
    if(Test(actor)) {   
      setupSniperEvent.placeSniperRule.ClearTargetHexes(actor); 

      ViewEvent viewEvent = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());

      viewEvent.AddLine();        
      viewEvent.AddValue("Sniper placement committed by ");
      viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(setupSniperEvent.bySide));
      viewEvent.AddLine();              
      vM.Display("ShowEvent", viewEvent);

      setupSniperEvent.Free();      
      // This checks scenario.actor, not the actor argument, to decide whether the other side still
      // has to place its sniper.
      if(ww2t.scenario.actor == ww2t.scenario.setupFirst) {                            
        ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor); 
        ww2t.scenario.QueueEvent(new WW2TSetupSniperEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));  
      } else {   
        // Both sides have committed, so units hidden from inspection during setup are released on
        // each side.
        ww2t.scenario.actor = WW2T.ACTOR_BOTH;
        UnConcealUnitsThatWereConcealedDuringSetup(Scenario.SCENARIO_ATTACKER);       
        UnConcealUnitsThatWereConcealedDuringSetup(Scenario.SCENARIO_DEFENDER);           
      }   
      ww2t.scenarioPlayer.GetCurrentPhase().Refresh();   
    } else {
      Log();
    }
  }
  
  public void Command_AskCanCommitSniperPlacement(string actor, string item) {
    ShowTooltip(actor, item);
  }    
  
  private void UnConcealUnitsThatWereConcealedDuringSetup(string side) {  
    foreach (Unit unit in ww2t.scenario.GetUnits(side)) {
      // Only flagged onboard units change, and the flag is cleared so each unit is logged once.
      if(unit.IsOnboard() && unit.isConcealedDuringSetup) {
        unit.isConcealedDuringSetup = false;      
        vM.Log("Unit # " + unit.id + " was concealed to prevent inspection during setup and becomes visible now");
        unit.Refresh();
      }     
    }
  }      
} 
