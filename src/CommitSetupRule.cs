/*
 * Ends a side's unit setup and hands control on. When the setupFirst side commits, its onboard
 * units are unhidden and the visible ones are flagged, then the other side gets a blocking setup
 * event. When the second side commits, each side's visible onboard units are concealed or flagged
 * by line of sight and distance from the opposing side's units, offboard units are concealed, and
 * the turn passes with a blocking sniper setup event. The current phase is refreshed after either
 * branch.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommitSetupRule : AbstractPhaseRule {
  private WW2TSetupUnitsEvent setupUnitsEvent;

  public CommitSetupRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)  {
    priority = 160;
    setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
  }
  
  public override bool Test_UI(string actor) {
    bool canDo = Test(actor);
    if(canDo) {
      vM.Display("EnableButton", "Commit Setup");
      tooltip = "Commit setup";
    } else {
      vM.Display("DisableButton", "Commit Setup");
    }  
    return canDo;    
  }
  
  public override bool Test(string actor) {
    canDo = base.Test(actor);
    if(canDo) {
    }      
    return canDo;
  }
  
  public override bool IsAnyEventBlocking() {
    if(ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent) { //blocking event belongs to the play(er), so event type combination is not blocking
      return false;
    }
    return true;
  }
  
  public void Command_CommitSetup(string actor) {
    if(Test(actor)) {
      // The summary is anchored at the location of hex 0,0 rather than at any unit.
      ViewEvent viewEvent = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());

      viewEvent.AddLine();        
      viewEvent.AddValue("Setup committed");
      viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(setupUnitsEvent.bySide));
      viewEvent.AddLine();              
      vM.Display("ShowEvent", viewEvent);

      setupUnitsEvent.Free();   
      // This compares the actor argument, so the first branch runs only when the committing side
      // is the scenario's setupFirst side.
      if(actor == ww2t.scenario.setupFirst) {                                                                   
        foreach (Unit unit in ww2t.scenario.GetUnits(actor)) {
          if(unit.IsOnboard()) {
            unit.Unhide();
            // Units that stay visible are flagged isConcealedDuringSetup; the sniper commit later
            // clears this flag and logs that they become visible.
            if(!unit.IsConcealed()) {
              unit.isConcealedDuringSetup = true;
            }
            unit.Refresh();     
          }
        }
        // The turn passes to the other side, which gets its own blocking setup event.
        ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);              
        ww2t.scenario.QueueEvent(new WW2TSetupUnitsEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));   
      } else {          
        // On the second commit, the first side's visible onboard units are concealed if no unit is
        // in their LOS, or if no unit of the committing side is closer than 17; for example, an
        // enemy at distance 17 still allows concealment, but one at 16 prevents it.
        foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.GetOtherSide(actor))) {
          if(unit.IsOnboard() && !unit.isConcealed) {  
            List<Unit> unitsInLOS = ww2t.scenario.GetListOfUnitsInLOSOf(unit);
            bool conceal = false;
            if(unitsInLOS.Count == 0) {
              conceal = true;
            } else {
              bool canHide = true;
              foreach (Unit enemyUnit in ww2t.scenario.GetUnits(actor)) {
                if(enemyUnit.location.hex.DistanceFrom(unit.location.hex) < 17) { // MF 16
                  canHide = false;
                  break;
                }
              }       
              if(canHide) {
                conceal = true;
              }
            }
            if(conceal) {
              unit.Conceal();
              // Units concealed here lose the setup flag, so the sniper commit will not reveal
              // them.
              unit.isConcealedDuringSetup = false;
            } 
            unit.Refresh();     
          } else if(unit.IsOffboard()) { 
            unit.Unhide();
            unit.Conceal();
            unit.Refresh();       
          }    
        }               
        // The committing side's own onboard units get the same test against the first side's
        // units; those that cannot hide are flagged instead, to be revealed when sniper placement
        // is committed.
        foreach (Unit unit in ww2t.scenario.GetUnits(actor)) {
          if(unit.IsOnboard()) {
            unit.Unhide();
            if(!unit.IsConcealed()) {
              List<Unit> unitsInLOS = ww2t.scenario.GetListOfUnitsInLOSOf(unit);
              bool conceal = false;
              if(unitsInLOS.Count == 0) {
                conceal = true;
              } else {
                bool canHide = true;
                foreach (Unit enemyUnit in ww2t.scenario.GetUnits(ww2t.scenario.GetOtherSide(actor))) {
                  if(enemyUnit.location.hex.DistanceFrom(unit.location.hex) < 17) { // MF 16
                    canHide = false;
                    break;
                  }
                }       
                if(canHide) {
                  conceal = true;
                } 
              }
              if(conceal) {
                unit.Conceal();              
              } else {
                unit.isConcealedDuringSetup = true;
              }
            }
            unit.Refresh();     
          } else if(unit.IsOffboard()) { 
            unit.Unhide();
            unit.Conceal();
            unit.Refresh();       
          }    
        }       
        ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);              
        // Sniper setup begins for the side that becomes scenario.actor after the switch.
        ww2t.scenario.QueueEvent(new WW2TSetupSniperEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));   
      }
      // Runs in both branches, after the actor has changed and the next event is queued.
      ww2t.scenarioPlayer.GetCurrentPhase().Refresh();   
    } else {
      Log();
    }
  }
  
  public void Command_AskCanCommitSetup(string actor, string item) {
    ShowTooltip(actor, item);
  }     
}
