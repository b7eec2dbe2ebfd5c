/*
 * Implements the street dash, in which the attacker moves one stack from its location across an
 * adjacent road location into a location two hexes away. Test checks the units, the two selected
 * locations and enemy units in the road location, and computes each unit's MF cost. Command_Dash
 * re-runs Test, moves the stack for its first leg and passes the full route to MovingStack.Dash.
 * Concealed defenders in the road location change the result: a defending dummy stack is revealed,
 * a real one forces the stack back, and a moving dummy stack is revealed on entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class DashRule : AbstractPhaseRule {
  /// <summary>
  /// After Test, this holds the cost of the last unit checked; after Command_Dash, it holds the
  /// largest first-leg cost among the stack's units.
  /// </summary>
  public float mfCost;

  //parameters (in preference)
  private Location roadLocation;
  private Location dashTargetLocation; //avoid confusion with target location of movement event

  /// <summary>
  /// Test requires all selected units to share this location.
  /// </summary>
  private Location originLocation; 

  private List<Unit> movingUnits;
  private List<Unit> defenderUnits;
  private MovingStackQuery movingStackQuery;

  /// <summary>
  /// Test sets these from the defender units in the road location. The dummy flag starts true and
  /// any concealed non-Dummy unit clears it, so it matters only when a concealed unit was found.
  /// </summary>
  private bool locationContainsConcealedUnit;
  private bool locationContainsDummyStack;

  public DashRule(Phase phase_) : base(phase_) {
    priority = 150;
  }    

  public override void IsInitialized() {
    base.IsInitialized();         
  }
  
  public override bool Test_UI(string actor) {
    bool canDo = Test(actor);
    if(canDo) {
      vM.Display("EnableButton", "Street Dash");
      tooltip = "Dash across the street at full MF cost";
    } else {
      vM.Display("DisableButton", "Street Dash");
    }     
    return canDo;    
  }

  public override bool Test(string actor) {  
    canDo = base.Test(actor);                           
    if(canDo && actor != ww2t.scenario.attacker) {  
      tooltip = Tooltip.TOOLTIP_MOVEMENT_PLAYER; 
      canDo = false;
    } 
    if(canDo) {
      movingUnits = new List<Unit>();
      originLocation = null;         
      foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) { //all Units of actor with selected == actor
        if(unit.IsOffboard()) {
          tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
          canDo = false;
          break;
        }
        if(originLocation == null) { 
          originLocation = unit.location;
        } else if(originLocation != unit.location) {
          tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
          canDo = false;
          break;
        }
        if(unit.hasMoveEnded) {
          tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
          canDo = false;
          break;
        } else if(unit.isPinned) {
          tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
          canDo = false;
          break;
        } else if(unit.hasPrepFired) {
          tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
          canDo = false;
          break;
        } else if(unit.isBoundingFire) {
          tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
          canDo = false;
          break;
        } else if(unit.isBroken) {
          tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
          canDo = false;
          break;
        } else if(unit.isTemporarilyImmobilized) {
          tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
          canDo = false;
          break;
        } else {
          movingUnits.Add(unit);
        } 
      }    
      if(canDo && movingUnits.Count == 0) {
        tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT;
        canDo = false;
      }
      if(canDo) {
        roadLocation = null;        
        dashTargetLocation = null;
        foreach (Location location in ww2t.selection.GetLocations(actor)) { //all Locations of actor with selected == actor
          // Selected locations are sorted by adjacency: an adjacent one must be a road and becomes
          // roadLocation, any other becomes dashTargetLocation, and a second of either kind fails.
          if(location.IsADJACENT(originLocation)) {
            if(!location.hex.IsRoad()) {
              tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION;
              canDo = false;
              break;
            } else if(roadLocation != null) {
              tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
              canDo = false;
              break;
            } else {
              roadLocation = location;
            }
          } else {
            if(dashTargetLocation != null) {
              tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
              canDo = false;
              break;
            } else {
              dashTargetLocation = location;
            }                        
          }           
        }     
        if(canDo && (roadLocation == null || dashTargetLocation == null)) {
          tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
          canDo = false;
        }
      }
      if(canDo) {
        // The target must be adjacent to the road location and exactly distance 2 from the origin,
        // for example one hex beyond the road location.
        if(!roadLocation.IsADJACENT(dashTargetLocation) || originLocation.hex.DistanceFrom(dashTargetLocation.hex) != 2) {
          tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
          canDo = false;
        }
      }
      if(canDo) {  
        // Any unconcealed defender in the road location stops the dash; Command_Dash resolves
        // concealed ones.
        defenderUnits = roadLocation.GetUnits(ww2t.scenario.defender);
        locationContainsConcealedUnit = false;    
        locationContainsDummyStack = true;        
        foreach (Unit unit in defenderUnits) {
          if(unit.IsConcealed()) {
            locationContainsConcealedUnit = true;
            if(!unit.Is(typeof(Dummy))) {
              locationContainsDummyStack = false;
            }
          } else {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_ENEMY_UNITS_IN_LOCATION;
            canDo = false;
            break;               
          }    
        }    
      }    
      if(canDo) {          
        movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
        // Old and new units may not move together, and no earlier bypass or dash stack may still
        // be unfinished.
        if(movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit) {
          tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
          canDo = false;
        } else {                                                      
          MovingStack bypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();   
          if(bypassStack != null) {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
            canDo = false;
          } else {
            MovingStack dashStack = ww2t.scenario.GetLastUnfinishedDashStack();   
            if(dashStack != null) {
              tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
              canDo = false;
            }
          }                   
        }    
      }    
      if(canDo) {
        foreach (Unit unit in movingUnits) {
          // Once a moving stack exists, a unit may dash only if it has spent no more MF than that
          // stack spent placing smoke.
          if(movingStackQuery.movingStack != null && unit.mfSpent > movingStackQuery.movingStack.smokePlacedMF) {
            tooltip = Tooltip.TOOLTIP_DASH_MF_SPENT;
            canDo = false;
            break;
          }
          float stackAdditionalMFInRoadLocation = roadLocation.stackingLimit.SimulateAddCounter(unit);        
          float stackAdditionalMFInDashTargetLocation = dashTargetLocation.stackingLimit.SimulateAddCounter(unit);
          // Each unit's cost is the terrain MF into the road location plus the terrain MF into the
          // target, plus any extra stacking MF in both; for example, 1 + 1 + 0 + 0.5 = 2.5 needs
          // at least 2.5 MF.
          mfCost = ww2t.terrainChart.GetMF(unit.location, roadLocation) + ww2t.terrainChart.GetMF(roadLocation, dashTargetLocation) 
                 + stackAdditionalMFInRoadLocation + stackAdditionalMFInDashTargetLocation;
          if(unit.mf < mfCost) {
            tooltip = Tooltip.TOOLTIP_DASH_NOT_ENOUGH_MF + " MF required: " + mfCost;
            canDo = false;
            break;
          }
        }
      }       
    }  
    return canDo;    
  }
  
  public void Command_Dash(string actor) {
    if(Test(actor)) {
      // This is reset because Test left the last unit's full dash cost here; the loop below keeps
      // only the highest first-leg cost.
      mfCost = 0;
      float unitMfCost = 0;
      MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);

      bool toTargetOnFirstMovement = false;
      bool moveToRoadFirst = false;
      bool secondMovementForced = false;
      Location firstMovementTargetLocation = roadLocation;
      // With no concealed defender, the stack simply moves to the road location. With one, a
      // moving dummy stack enters and is revealed, a stack meeting only Dummies moves to the road
      // first, and otherwise the first leg ends back in the origin location.
      if(locationContainsConcealedUnit) {
        if(movingStack.IsDummyStack()) {
          toTargetOnFirstMovement = true;
        } else {
          if(locationContainsDummyStack) {
            moveToRoadFirst = true;
          } else {
            secondMovementForced = true;
            firstMovementTargetLocation = originLocation;
          }     
        }           
      }
      foreach (Unit unit in movingStack.GetUnits()) {   
        float stackAdditionalMFInRoadLocation = roadLocation.stackingLimit.SimulateAddCounter(unit);       
        // The road location's stacking extra is added even when the first leg targets the origin
        // location.
        unitMfCost = ww2t.terrainChart.GetMF(unit.location, firstMovementTargetLocation) + stackAdditionalMFInRoadLocation; 
        unit.Move(unitMfCost, firstMovementTargetLocation);
        if(toTargetOnFirstMovement) {
          unit.Unconceal();
        } 
        // The stack is charged its costliest unit's cost; for example, units costing 1 and 2 give
        // an mfCost of 2.
        mfCost = Mathf.Max(unitMfCost, mfCost);
      }                
      movingStack.Dash(originLocation, firstMovementTargetLocation, dashTargetLocation, mfCost);       
      // Units are synced after Dash and, in the other branches, once more after the concealment
      // checks.
      movingStack.SyncUnits(movingStack.GetUnits());
      // A revealed moving dummy stack only shows the entered-location event; no concealment check
      // or MF events follow.
      if(toTargetOnFirstMovement) {
        MovementRule.ShowEnteredEnemyOccupiedLocationEvent(ww2t, actor, originLocation, firstMovementTargetLocation);
      } else {
        // Every defender unit in the road location is unconcealed before the dummy stack removed
        // event is shown.
        if(moveToRoadFirst) {
          foreach (Unit unit in defenderUnits) {           
            unit.Unconceal();
          }      
          MovementRule.ShowDummyStackRemovedEvent(ww2t, ww2t.scenario.defender, firstMovementTargetLocation);
        } else if(secondMovementForced) {    
          MovementRule.ShowForcedBackEvent(ww2t, actor, firstMovementTargetLocation, movingStack.GetUnits());
        }
        //check new enemy unit in LOS
        ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
        // Units ending the leg in LOS of good-order enemy ground units may lose concealment, and
        // reveal requests go to the other side.
        concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits(), true, false); 
        concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));   
        movingStack.SyncUnits(movingStack.GetUnits());
        // A non-blocking residual firepower event and a blocking MF expenditure event carrying the
        // stack's mfCost are queued for the first-leg location.
        ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, firstMovementTargetLocation));  
        ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Street Dash", originLocation, firstMovementTargetLocation, mfCost));  
      }
      ww2t.inspection.InspectPlayerCountersNew(firstMovementTargetLocation.hex); //done here for stack               
      // Selected locations are cleared so the road and target are not reused by the next test.
      ww2t.selection.DeselectAllLocations(actor);                   
      phase.Test_UI(ww2t.guiActor);
    } else {
      Log();  
    }  
  }

  public void Command_AskCanDash(string actor, string item) {
    ShowTooltip(actor, item);
  } 
}
