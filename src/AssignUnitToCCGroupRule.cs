/*
 * Moves a unit into a row of one side's close-combat grouping at a location. There is a separate
 * grouping per viewing side: the attacker arranges both attacker and defender units, and so does
 * the defender. Test parses the location, row and unit IDs and checks the combat is unresolved and
 * not yet submitted by the acting side. It also checks the unit belongs to the combat, that
 * non-SMC units wait until both sides lock SMCs, and that the row index is in range.
 * Command_AssignUnitToCCGroup then picks the unit list, group list and row map for the actor and
 * owner pair. It reassigns the unit and updates SMC assignments, and attack status for the actor's
 * own units only.
 */
using UnityEngine;

public class AssignUnitToCCGroupRule : AbstractPhaseRule 
{
    public AssignUnitToCCGroupRule(Phase phase_) : base(phase_) { priority = 100; }
	public override void IsInitialized() { base.IsInitialized(); }

    public override bool Test_UI(string actor) {
		bool tt = Test(actor);	
		if (tt) {
			tooltip = "Submit Close Combat attacks";
		} else {
		} 
		return tt;
   	}

    /// <summary>
    /// The rowIx, u and ccA refs are outputs; ccA is reset to null before the combat is looked up.
    /// </summary>
    public bool Test(string actor, string locationID, string rowIx_, string unitID_, ref Unit u, ref CloseCombatAttack ccA, ref int rowIx) {
		canDo = base.Test(actor);

		Location location = null;
		if (canDo) {
			if (locationID != string.Empty) {
				location = ww2t.map.GetLocationByID(int.Parse(locationID));
			}
            if (location == null || !ww2t.scenario.IsCloseCombatAttackLocation(location)) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
                canDo = false;
            }            
        }
		ccA = null;
        if (canDo) {
			ccA = ww2t.scenario.GetCloseCombatAttack(location);

			if (ccA.isResolved) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
                canDo = false;
            } else if (actor == ww2t.scenario.attacker && ccA.isSubmittedByAttacker) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
                canDo = false;
            } else if (actor == ww2t.scenario.defender && ccA.isSubmittedByDefender) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
                canDo = false;
            }
        }
        if (canDo) {
            try {
                rowIx = int.Parse(rowIx_);
                int unitID = int.Parse(unitID_);

			
                u = (Unit)ww2t.GetCounterByID(unitID);

                // Because && binds tighter than ||, a unit fails here only when it is in neither
                // side's list.
                if (u == null || !ccA.attackerUnits.Contains(u) && !ccA.defenderUnits.Contains(u)) {
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_UNIT_NOT_PART_OF_CC;
                    canDo = false;
                } else if (!u.Is(typeof(SMC)) && (!ccA.attackerSMCLocked || !ccA.defenderSMCLocked)) {
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_CANT_CHANCE_BEFORE_SMC_LOCKED;
                    canDo = false;
                } else {
                    bool rowExists = true;
                    if (actor == ww2t.scenario.attacker && u.owner == ww2t.scenario.attacker) {
                        // The limit is Count + 1, so indexes up to the group count pass. For
                        // example, with 2 groups, 0 to 2 are accepted and 3 is rejected. Negative
                        // indexes are not checked here.
                        if (rowIx >= ccA.attackerGroupsOfAttacker.Count + 1) {
							rowExists = false;
						}
                    } else if (actor == ww2t.scenario.attacker && u.owner == ww2t.scenario.defender) {
                        if (rowIx >= ccA.defenderGroupsOfAttacker.Count + 1) {
							rowExists = false;
						}
                    } else if (actor == ww2t.scenario.defender && u.owner == ww2t.scenario.attacker) {
                        if (rowIx >= ccA.attackerGroupsOfDefender.Count + 1) {
							rowExists = false;
						}
                    } else if (actor == ww2t.scenario.defender && u.owner == ww2t.scenario.defender) {
                        if (rowIx >= ccA.defenderGroupsOfDefender.Count + 1) {
							rowExists = false;
						}
                    }
                    if (!rowExists) {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ROW_NOT_EXISTS;
                        canDo = false;
                    }
                }
            } catch (System.Exception e) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NO_VALID_ROW_UNIT;
                canDo = false;
                Game.DefNull(e);
            }
        }
		return canDo;
  	}

    public void Command_AssignUnitToCCGroup(string actor, string locationID, string rowIx_, string unitID_) {
        Unit unit = null;
		CloseCombatAttack ccA = null;
        int groupIx = 0;
		    
        if (Test(actor, locationID, rowIx_, unitID_, ref unit, ref ccA, ref groupIx)) {
            if (actor == ww2t.scenario.attacker && unit.owner == ww2t.scenario.attacker) {
				// AssignToGroup returns the group index that is used from here on, which may
				// differ from the requested row.
				groupIx = ccA.AssignToGroup(groupIx, unit, ccA.attackerUnits, ccA.attackerGroupsOfAttacker, ccA.attackerUnitsToRows);
				ccA.UpdateSMCAssignments(groupIx, unit, ccA.attackerUnits, ccA.attackerGroupsOfAttacker, ccA.attackerUnitsToRows, ccA.attackerSMCLocked);				
				// Attack status is updated only when the actor moves its own units, comparing its
				// groups against the opposing groups in its own view.
				ccA.UpdateAttackStatus(groupIx, ccA.attackerGroupsOfAttacker, ccA.defenderGroupsOfAttacker);

            } else if (actor == ww2t.scenario.attacker && unit.owner == ww2t.scenario.defender) {
				// When the attacker arranges defender units, the attacker's row map is used, so
				// each side's view keeps its own rows.
				groupIx = ccA.AssignToGroup(groupIx, unit, ccA.defenderUnits, ccA.defenderGroupsOfAttacker, ccA.attackerUnitsToRows);
				ccA.UpdateSMCAssignments(groupIx, unit, ccA.defenderUnits, ccA.defenderGroupsOfAttacker, ccA.attackerUnitsToRows, ccA.defenderSMCLocked);				

            } else if (actor == ww2t.scenario.defender && unit.owner == ww2t.scenario.attacker) {
				groupIx = ccA.AssignToGroup(groupIx, unit, ccA.attackerUnits, ccA.attackerGroupsOfDefender, ccA.defenderUnitsToRows);
				ccA.UpdateSMCAssignments(groupIx, unit, ccA.attackerUnits, ccA.attackerGroupsOfDefender, ccA.defenderUnitsToRows, ccA.attackerSMCLocked);				

            } else if (actor == ww2t.scenario.defender && unit.owner == ww2t.scenario.defender) {
				groupIx = ccA.AssignToGroup(groupIx, unit, ccA.defenderUnits, ccA.defenderGroupsOfDefender, ccA.defenderUnitsToRows);
				ccA.UpdateSMCAssignments(groupIx, unit, ccA.defenderUnits, ccA.defenderGroupsOfDefender, ccA.defenderUnitsToRows, ccA.defenderSMCLocked);				
				ccA.UpdateAttackStatus(groupIx, ccA.defenderGroupsOfDefender, ccA.attackerGroupsOfDefender);
			}           

            vM.Log("Assigned Unit to Group");
			vM.Display("RefreshCCView", ccA.location);
			phase.Test_UI(ww2t.guiActor);         
        } else {
			Log();
		}		
	}
}
