/*
 * Toggles concealment of the selected units during setup, paying Concealment Points from their
 * setup area per location. Test validates the selection and records which units to toggle, which
 * locations newly cost a point and which may give one back. Command_ConcealUnit re-runs Test,
 * flips each unit, charges each new location and refunds each location left with no concealed
 * unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConcealUnitRule : AbstractPhaseRule {
  private WW2TSetupUnitsEvent setupUnitsEvent;
  
  /// <summary>
  /// These lists are filled by Test and read by Command_ConcealUnit: locations whose concealment
  /// costs a point, and locations that may refund one.
  /// </summary>
  private List<Location> locationsAddConcealment;  
  private List<Location> locationsRemoveConcealment;  
  
  private List<Unit> units;
  private SetupArea setupArea;

  public ConcealUnitRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)  {
    priority = 160;
    setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
  }
  
  public static string CONCEAL_UNIT = "ConcealUnit"; 

  public override bool Test_UI(string actor) {
    bool canDo = Test(actor);
    if(canDo) {
      vM.Display("EnableButton", "(Un-)Conceal Unit");
      tooltip = "(Un-)Conceal selected Unit(s) for 1 Concealment Point per Location";
    } else {
      vM.Display("DisableButton", "(Un-)Conceal Unit");
    }      
    return canDo;    
  }
  
  public override bool Test(string actor) {
    canDo = base.Test(actor);     
    if(canDo && ww2t.selection.GetUnits(actor, actor).Count == 0) {
      tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_SELECT_UNITS;
      canDo = false;
    }       
    if(canDo) {
      locationsAddConcealment = new List<Location>();
      locationsRemoveConcealment = new List<Location>();
      setupArea = null;
      units = new List<Unit>();
      foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) {
        if(!ww2t.terrainChart.IsConcealment(unit.location)) {
          tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_TERRAIN;
          canDo = false;
          break;
        }
        // All selected units must share one setup area, since its points pay for the whole action.
        if(setupArea == null) {
          setupArea = unit.setupCondition.setupArea;
        } else if(setupArea != unit.setupCondition.setupArea) {
          tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_SETUP_AREA;
          canDo = false;
          break;
        }
        if(unit.Is(typeof(Dummy))) { //concealment Dummy costs a Concealment Point as well, but it is placed via other Rule
          tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_NO_DUMMY;
          canDo = false;
          break;
        }
        units.Add(unit);
        // A location is charged once however many units there gain concealment, and not at all if
        // the area already records it; for example, two unconcealed units in one unrecorded
        // location add one entry and cost one point.
        if(!unit.IsConcealed() && !setupArea.locationsWithConcealedUnits.Contains(unit.location.id) && !locationsAddConcealment.Contains(unit.location)) {
         locationsAddConcealment.Add(unit.location);
        } else if(unit.IsConcealed() && !locationsRemoveConcealment.Contains(unit.location)) {
         locationsRemoveConcealment.Add(unit.location);
        }
      }  
    }           
    // Only newly charged locations count against the area's points; refunds are credited only when
    // the command runs.
    if(canDo && locationsAddConcealment.Count > setupArea.concealmentPoints) {
      tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_POINTS;
      canDo = false;        
    }             
    return canDo;
  }
  
  public override bool IsAnyEventBlocking() {
    if(ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent) { //blocking event belongs to the play(er), so event type combination is not blocking
      return false;
    }
    return true;
  }
  
  public void Command_ConcealUnit(string actor) {
    if(Test(actor)) {          
      foreach (Unit unit in units) {   
        if(unit.IsConcealed()) {
          unit.Unconceal();
        } else {      
          unit.Conceal();
        }
        unit.Refresh();
      } 
      setupArea.concealmentPoints -= locationsAddConcealment.Count;
      foreach (Location location in locationsAddConcealment) {
        setupArea.locationsWithConcealedUnits.Add(location.id);
      }    
      // This runs after the toggles, so a location refunds its point only when none of the actor's
      // units there is still concealed; unconcealing one of two concealed units gives nothing
      // back.
      foreach (Location location in locationsRemoveConcealment) {
        bool isAnyConcealed = false;
        foreach (Unit unit in location.GetUnits(actor)) {  
          if(unit.IsConcealed()) {
            isAnyConcealed = true;
            break;
          }
        } 
        if(!isAnyConcealed) {
          setupArea.concealmentPoints++;
          setupArea.locationsWithConcealedUnits.Remove(location.id);
        }
      }    
      setupArea.Refresh();      
      // The UI is re-tested only when the actor is the GUI side.
      if(actor == ww2t.guiActor) {
        phase.Test_UI(ww2t.guiActor);
      }
    } else {
      Log();  
    }  
  }

  public void Command_AskCanConcealUnit(string actor, string item) {
    ShowTooltip(actor, item);
  }      
}
