/*
 * Lets the attacker try to deploy one good-order squad with one good-order leader in the same
 * location. Test scans the selection for exactly one of each, rejects counters already recorded as
 * having tried, and stores the leader's DRM. Command_DeploySquad rolls two dice plus that DRM
 * against the squad's morale and splits the squad into half squads on success. It records both ids
 * so neither can try again, then runs concealment checks on the leader and the resulting units.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeploySquadRule : AbstractPhaseRule {
  /// <summary>
  /// Each Test resets these fields; drm is the leader's leadership DRM and also appears in the
  /// button tooltip.
  /// </summary>
  private int drm;
  private Squad squad;
  private Leader leader;

  public DeploySquadRule(Phase phase_) : base(phase_) {
    priority = 170;
  }    

  public override void IsInitialized() {
    base.IsInitialized();         
  }
  
  public override bool Test_UI(string actor) {
    bool canDo = Test(actor);
    if(canDo) {
      vM.Display("EnableButton", "Deploy Squad");
      tooltip = "Deploy Squad with NTC and DRM " + drm;
    } else {
      vM.Display("DisableButton", "Deploy Squad");
    }     
    return canDo;    
  }
  
  public override bool Test(string actor) {  
    canDo = base.Test(actor);   
    squad = null;
    leader = null;
    drm = 0;                     
    if(canDo && actor != ww2t.scenario.attacker) {  
      tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_PLAYER; 
      canDo = false;
    } 
    if(canDo && ww2t.selection.GetUnits(actor, actor).Count == 0) {
      tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_SELECT;
      canDo = false;
    } 
    if(canDo) {
      // Non-infantry counters, and infantry that is neither Leader nor Squad, are skipped and do
      // not stop the test.
      foreach (PlayerCounter playerCounter in ww2t.selection.GetUnits(actor, actor)) { //all Units of actor with selected == actor
        if(playerCounter.Is(typeof(Infantry))) {
          if(playerCounter.Is(typeof(Leader))) {
            if(leader != null) { //only one at a time
              tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONE_LEADER;
              canDo = false;
              break;
            } else {
              leader = (Leader)playerCounter;             
              if(!leader.IsInGoodOrder()) { 
                tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_LEADER_GOOD_ORDER;
                canDo = false;
                break;
              } else if(ww2t.scenario.infantriesAttemptedDeploy.Contains(leader.id)) {
                tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_ONLY_ONCE;
                canDo = false;
                break;
              } else {
                drm = leader.GetLeadershipDRM();
              }
            }
          } else if(playerCounter.Is(typeof(Squad))) {
            if(squad != null) { //only one at a time
              tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_ONLY_ONE_SQUAD;
              canDo = false;
              break;
            } else {
              squad = (Squad)playerCounter;
              if(squad.IsInGoodOrder()) {
                // An offboard squad may deploy only on its setup turn, and never when it is
                // Russian.
                if(squad.IsOffboard()) {
                  if(squad.nationality == Scenario.NATIONALITY_RUSSIAN) {  
                    tooltip = Tooltip.TOOLTIP_DEPLOY_OFFBOARD_SQUAD_RUSSIAN;
                    canDo = false;
                    break;
                  }
                  if(!squad.IsSetupTurn()) { 
                    tooltip = Tooltip.TOOLTIP_DEPLOY_OFFBOARD_SQUAD_TURN;
                    canDo = false;
                    break;
                  }                   
                }
                if(ww2t.scenario.infantriesAttemptedDeploy.Contains(squad.id)) {
                  tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_ONLY_ONCE;
                  canDo = false;
                  break;
                }
              } else {
                tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_SQUAD_GOOD_ORDER;
                canDo = false;
                break;
              }      
            }
          }
        }
      }
    }
    if(canDo) {
      // A selection missing either the leader or the squad fails with the same selection tooltip
      // as an empty one.
      if(squad == null || leader == null) {
        tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_SELECT;
        canDo = false;
      }
    }
    if(canDo && squad.location != leader.location) {
      tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_LOCATION;
      canDo = false;
    }
    return canDo;    
  }
  
  public void Command_DeploySquad(string actor) {
    if(Test(actor)) {     
      // For example, a roll of 7 with a DRM of -1 gives a finalDR of 6, shown as 7/6, which
      // succeeds against morale 7; a finalDR of 8 would fail.
      int finalDR = ww2t.dice.Roll(2).sum + drm;
    
      ViewEvent viewEvent = new ViewEvent(squad.location);

      viewEvent.AddLine();        
      viewEvent.AddValue("Deploy Squad #" + squad.id);
      viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
      viewEvent.AddLine();        
      viewEvent.AddValue("Original/Final DR " + (finalDR - drm) + "/" + finalDR);
      ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
      // The leader is always checked, together with the half squads on success or the squad itself
      // on failure.
      List<Unit> units = new List<Unit>();
      units.Add(leader);
      if(finalDR <= squad.morale) {
        List<HalfSquad> halfSquads = squad.Deploy();
        foreach (HalfSquad halfSquad in halfSquads) {
          units.Add(halfSquad);
        }
        viewEvent.AddValue("Success", Color.blue);
      } else {
        viewEvent.AddValue("Failure", Color.red);
        units.Add(squad);          
      } 
      ww2t.game.vM.Display("ShowEvent", viewEvent);      
      // Ids are recorded on failure too, so a failed squad or leader cannot try again.
      ww2t.scenario.infantriesAttemptedDeploy.Add(squad.id); //avoid another deploy attempt as half squad
      ww2t.scenario.infantriesAttemptedDeploy.Add(leader.id); //avoid another deploy attempt as half squad
      // Concealment is checked only after the event is shown and the ids are recorded.
      concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(units, true, false);
      concealmentCheck.RequestRevealEvent(units, actor, ww2t.scenario.GetOtherSide(actor));  
      phase.Test_UI(ww2t.guiActor);
    } else {
      Log();  
    }  
  }

  public void Command_AskCanDeploySquad(string actor, string item) {
    ShowTooltip(actor, item);
  } 
}
