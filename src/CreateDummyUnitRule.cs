/*
 * Places a hidden Dummy unit in a selected location during setup for one Concealment Point. Test
 * requires exactly one selected location, a selected setup area and at least one point, and stores
 * the location and area for Command_CreateDummyUnit. The command builds the Dummy, adds it to the
 * scenario and deducts the point.
 */
using UnityEngine;

public class CreateDummyUnitRule : AbstractPhaseRule {
  private WW2TSetupUnitsEvent setupUnitsEvent;
  
  private Location location;
  private SetupArea setupArea;

  public CreateDummyUnitRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)  {
    priority = 160;
    setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
  }
  
  public static string CREATE_DUMMY = "CreateDummyUnit"; 

  public override bool Test_UI(string actor) {
    bool canDo = Test(actor);
    if(canDo) {
      vM.Display("EnableButton", "Create Dummy Unit");
      tooltip = "Create Dummy Unit for 1 Concealment Point";
    } else {
      vM.Display("DisableButton", "Create Dummy Unit");
    }      
    return canDo;    
  }
  
  public override bool Test(string actor) {
    canDo = base.Test(actor);     
    // Zero or several selected locations both fail.
    if(canDo && ww2t.selection.GetLocations(actor).Count != 1) {
      tooltip = Tooltip.TOOLTIP_SETUP_DUMMY_LOCATION;
      canDo = false;
    }       
    if(canDo) {
      location = ww2t.selection.GetLocations(actor)[0];
      if(ww2t.selection.GetSetupArea(actor) == null) {
        tooltip = Tooltip.TOOLTIP_SETUP_DUMMY_AREA;
        canDo = false;
      }
    }          
    if(canDo) {
      setupArea = ww2t.selection.GetSetupArea(actor);
      // Only the zero case is refused, so a single point is enough for one Dummy.
      if(setupArea.concealmentPoints == 0) {
        tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_POINTS;
        canDo = false;        
      }      
    }             
    return canDo;
  }
  
  public override bool IsAnyEventBlocking() {
    if(ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent) { //blocking event belongs to the play(er), so event type combination is not blocking
      return false;
    }
    return true;
  }
    
  public void Command_CreateDummyUnit(string actor) {
    if(Test(actor)) {   
      // The setup condition ties the Dummy to the selected setup area's id.
      SetupCondition setupCondition = new SetupCondition(0, 0, setupArea.id);
      Dummy dummy = new Dummy(ww2t.scenario.GetNationalityBySide(actor), actor, location.id, setupCondition);
      dummy.Hide();
      ww2t.scenario.AddCounter(dummy);
      dummy.ResetMovement();
      // The point is spent without recording the location in locationsWithConcealedUnits, unlike
      // when concealing units.
      setupArea.concealmentPoints--;              
      setupArea.Refresh();  
      // The UI is refreshed for the GUI side only.
      if(actor == ww2t.guiActor) {
        phase.Test_UI(ww2t.guiActor);
      }
    } else {
      Log();  
    }  
  }

  public void Command_AskCanCreateDummyUnit(string actor, string item) {
    ShowTooltip(actor, item);
  }      
} 
