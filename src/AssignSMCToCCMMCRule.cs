/*
 * Lets a side attach one of its own SMCs to one of its own MMCs in an unresolved close combat.
 * Test parses the location and counter IDs, checks the combat's state for the acting side and
 * confirms both counters belong to that side and to the combat. It returns the combat, SMC and MMC
 * through ref parameters. Command_AssignSMCToCCMMC then updates the SMC-to-MMC maps and moves the
 * SMC into the MMC's row when they differ. It refreshes the close-combat view afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssignSMCToCCMMCRule : AbstractPhaseRule 
{
    public AssignSMCToCCMMCRule(Phase phase_) : base(phase_) { priority = 100; }
	public override void IsInitialized() { base.IsInitialized(); }

    public override bool Test_UI(string actor) {
		bool tt = Test(actor);	
		if (tt) {
			// Only sets the tooltip; unlike the other rules, nothing is enabled or disabled on
			// screen here.
			tooltip = "Assign SMC to MMC";
		} else {
		} 
		return tt;
   	}

    /// <summary>
    /// The ccA, smc and mmc refs are filled only as far as the checks get, so callers should read
    /// them only when this returns true.
    /// </summary>
    public bool Test(string actor, string locationID, string smcID_, string mmcID_, ref CloseCombatAttack ccA, ref SMC smc, ref MMC mmc) {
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
            } else if ((actor == ww2t.scenario.attacker && ccA.attackerSMCLocked) || (actor == ww2t.scenario.defender && ccA.defenderSMCLocked)) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_SMC_ALREADY_LOCKED;
                canDo = false;
            }
        }
        if (canDo) {
            // A bad number format or a counter of the wrong type throws, and the catch turns this
            // into the invalid-ID tooltip.
            try {
                int smcID = int.Parse(smcID_);
				int mmcID = int.Parse(mmcID_);
				smc = (SMC)ww2t.GetCounterByID(smcID);
				mmc = (MMC)ww2t.GetCounterByID(mmcID);

                // Both the SMC and the MMC must belong to the combat on either side.
                if (smc == null || mmc == null || (!ccA.attackerUnits.Contains(smc) && !ccA.defenderUnits.Contains(smc)) || (!ccA.attackerUnits.Contains(mmc) && !ccA.defenderUnits.Contains(mmc))) {
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_UNIT_NOT_PART_OF_CC;
                    canDo = false;
                }
                if (canDo) {
					// Both counters must belong to the acting side, so a side can never attach the
					// opponent's SMC or MMC.
					if ((actor == ww2t.scenario.attacker && (smc.owner != ww2t.scenario.attacker || mmc.owner != ww2t.scenario.attacker)) || 
						(actor == ww2t.scenario.defender && (smc.owner != ww2t.scenario.defender || mmc.owner != ww2t.scenario.defender))) {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_YOUR_UNITS;
                        canDo = false;
                    }
                }
            } catch (System.Exception e) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NO_VALID_UNIT_IDS;
                canDo = false;
                Game.DefNull(e);
            }
        }
		return canDo;
  	}

    public void Command_AssignSMCToCCMMC(string actor, string locationID, string smcID_, string mmcID_) {		
        SMC smc = null;
        MMC mmc = null;
		CloseCombatAttack ccA = null;
		    
        if (Test(actor, locationID, smcID_, mmcID_, ref ccA, ref smc, ref mmc)) {
            // The owner tests repeat what Test already proved and select which side's row map and
            // group list to update.
            if (actor == ww2t.scenario.attacker && smc.owner == ww2t.scenario.attacker && mmc.owner == ww2t.scenario.attacker) {
                // change assignment
                    
                if (ccA.smcToMMC.ContainsKey(smc)) {
                    ccA.mmcToSMC[ccA.smcToMMC[smc]].Remove(smc);
                }
                ccA.smcToMMC[smc] = mmc;
                // The key pair's y value stores the MMC id, kept in step with smcToMMC.
                ccA.smcToKeyPair[smc].y = mmc.id;
                ccA.mmcToSMC[mmc].Add(smc);

                // refresh rows
                if (ccA.attackerUnitsToRows[smc.id] != ccA.attackerUnitsToRows[mmc.id]) {
					ccA.AssignToGroup(ccA.attackerUnitsToRows[mmc.id], smc, ccA.attackerUnits, ccA.attackerGroupsOfAttacker, ccA.attackerUnitsToRows);
				}
            } else if (actor == ww2t.scenario.defender && smc.owner == ww2t.scenario.defender && mmc.owner == ww2t.scenario.defender) {
                // change assignment
                    
                if (ccA.smcToMMC.ContainsKey(smc)) {
                    ccA.mmcToSMC[ccA.smcToMMC[smc]].Remove(smc);
                }
                ccA.smcToMMC[smc] = mmc;
				ccA.smcToKeyPair[smc].y = mmc.id;
				ccA.mmcToSMC[mmc].Add(smc);

                // refresh rows
                if (ccA.defenderUnitsToRows[smc.id] != ccA.defenderUnitsToRows[mmc.id]) { // if row is different
					ccA.AssignToGroup(ccA.defenderUnitsToRows[mmc.id], smc, ccA.defenderUnits, ccA.defenderGroupsOfDefender, ccA.defenderUnitsToRows);
				}
            }   

            vM.Log("Assigned SMC to MMC");
			vM.Display("RefreshCCView", ccA.location);
			phase.Test_UI(ww2t.guiActor);         
        } else {
			Log();
		}		
	}
}
