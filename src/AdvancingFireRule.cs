/*
 * Decides whether the attacker's selected units and support weapons may make an advancing-fire
 * attack, and resolves that attack. Test checks the conditions in a fixed order and builds the
 * FireAttack and FireGroup fields as it goes. Test_UI and Command_AdvanceFire both rely on those
 * fields, so each of them calls Test first. The command then executes the attack and marks the
 * firing counters. It decides, per support weapon, whether the weapon keeps rate of fire. It
 * records a leader-directed fire group and queues covered-arc events for machine guns in wood or
 * building locations.
 */
using System.Collections.Generic;

public class AdvancingFireRule : AbstractPhaseRule 
{
	/// <summary>
	/// Rebuilt by every successful pass of Test and read by Test_UI and Command_AdvanceFire, so it
	/// is only meaningful right after Test returned true.
	/// </summary>
	private FireAttack fireAttack;
    private FireGroup fireGroup;

	/// <summary>
	/// Reset to a single space on each Test and filled only by FireGroup.AddUnit; nothing else in
	/// this class reads it.
	/// </summary>
	private string hint;

	public AdvancingFireRule(Phase phase_) : base(phase_) { priority = 130; }
	public override void IsInitialized() { base.IsInitialized(); }

	public override bool Test_UI(string actor) {
		bool tt = Test(actor);	
		if (tt) {
			vM.Display("EnableButton", "Advance Fire");
			// Valid only because Test just returned true, which guarantees fireAttack and
			// fireGroup were freshly built in that call.
			tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
		} else {
			vM.Display("DisableButton", "Advance Fire");
		} 
		return tt;
   	}

	public override bool Test(string actor) {
		// Each check below runs only while canDo is still true, so the tooltip that remains is the
		// reason from the first failed check.
		canDo = base.Test(actor);

		hint = " ";

		if (actor != ww2t.scenario.attacker) {
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_PLAYER;
			canDo = false;
		}

		if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0) {
            tooltip = Tooltip.TOOLTIP_SELECT_ATTACKING_UNITS;
            canDo = false;
        }

        if (canDo) {
			fireAttack = new FireAttack(ww2t, FireAttackType.AdvancingFire);
            // Resolves the defender's targets and may itself clear canDo and set the tooltip,
            // which stops every later step.
            fireAttack.SetupAttackedUnitsAndLocations(actor, ww2t.scenario.defender, ref canDo, ref tooltip);
		}   
       
        if (canDo) {
            fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName); 

			// Support weapons are checked and added before units, and the first failing weapon
			// stops the whole test.
			List<SupportWeapon> sws = ww2t.selection.GetSupportWeapons(actor, actor);
			foreach (SupportWeapon sw in sws) {
				if (!sw.isPossessed) {
					tooltip = Tooltip.TOOLTIP_SW_UNPOSSESSED;
					canDo = false;
					break;
				}
				if (sw.hasPrepFired) {
					tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
					canDo = false;
					break;
				}
				if (sw.isMalfunctioned) {
					tooltip = Tooltip.TOOLTIP_SW_MALFUNCTIONED;
					canDo = false;
					break;
				}
				// Checks the weapon's possessing infantry but skips the prep-fire check, because
				// the weapon's own hasPrepFired flag was already tested above.
				if (!InfantryIsCapableOfFiringSW(sw.isPossessedByInfantry, ref tooltip)) {
					canDo = false;
					break;
				}
				if (sw.Is(typeof(DemolitionCharge))) {
					tooltip = Tooltip.TOOLTIP_DC_FIRE_ATTACK;
					canDo = false;
					break;
				}
				// Only medium and heavy machine guns are barred after moving; other weapons that
				// have moved still reach AddSupportWeapon.
				if (sw.Is(typeof(MediumMachineGun)) || sw.Is(typeof(HeavyMachineGun))) {
					if (sw.hasMoved) {
						tooltip = Tooltip.TOOLTIP_SW_AFPH_LIMIT;
						canDo = false;
						break;
					}
				}				

				fireGroup.AddSupportWeapon(sw, ref canDo, ref tooltip, fireAttack);
				if (!canDo) {
					break;
				}
			}

            if (canDo) {
                List<Unit> units = ww2t.selection.GetUnits(actor, ww2t.scenario.attacker);
				foreach (Unit u in units) {
					// Only infantry gets the firing-capability checks; every other unit type goes
					// straight to AddUnit.
					if (u.Is(typeof(Infantry))) {
						Infantry i = (Infantry)u;
						if (!InfantryIsCapableOfFiring(i, ref tooltip)) {
							canDo = false;
							break;
						}
					} 
					fireGroup.AddUnit(u, ref canDo, ref tooltip, ref hint, fireAttack);
					if (!canDo) {
						break;
					}
				}
            }
            if (canDo) {
                // Guards against a selection that passed every per-counter check but left no MMC
                // and no support weapon in the group.
                if (fireGroup.mmcs.Count == 0 && fireGroup.sws.Count == 0) {
                    tooltip = Tooltip.TOOLTIP_SELECT_ATTACKING_UNITS;
                    canDo = false;
                }
            }
        }  

        if (canDo) {
			fireGroup.TestValidity(ref canDo, ref tooltip, fireAttack);
		}

		if (canDo) {
			fireAttack.DetermineTEM(fireGroup);
		}
        return canDo;
	}
	private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip) {
		bool contin = true;
		if (infantry.hasPrepFired) {
			tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
			contin = false;
		} else if (!infantry.IsInGoodOrder()) {
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
			contin = false;
		} else if (infantry.IsOffboard()) {
			tooltip = Tooltip.TOOLTIP_OFFBOARD;
			contin = false;
		} else if (infantry.isTemporarilyImmobilized) {
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
			contin = false;
		} 						

		return contin;
	}

	private bool InfantryIsCapableOfFiringSW(Infantry infantry, ref string tooltip) {
		bool contin = true;
		if (!infantry.IsInGoodOrder()) {
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
			contin = false;
		} else if (infantry.IsOffboard()) {
			tooltip = Tooltip.TOOLTIP_OFFBOARD;
			contin = false;
		} else if (infantry.isTemporarilyImmobilized) {
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
			contin = false;
		} 						

		return contin;
	}


	/// <summary>
	/// Runs Test again so the fire attack and group match the current selection before anything is
	/// executed.
	/// </summary>
	public void Command_AdvanceFire(string actor) {

		if (Test(actor)) {
			fireAttack.Execute(fireGroup);
			
			foreach (MMC mmc in fireGroup.mmcs) {
				mmc.AdvancingFire();
				mmc.Refresh();
			}

			foreach (Leader leader in fireGroup.leaders) {
				leader.AdvancingFire();
				leader.Refresh();
			}

			// Collects machine guns that keep rate of fire while in wood or building terrain;
			// their covered arcs are set only after ShowEvent.
			List<SupportWeapon> swsThatMayBlockLos = new List<SupportWeapon>();
			foreach (SupportWeapon sw in fireGroup.sws) {
				sw.isPossessedByInfantry.UseSupportWeapon(sw);
				fireAttack.CheckForMalfunctionedSupportWeapon(sw);
				if (fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry)) {
					sw.hasPrepFired = true;
					sw.Refresh();
				} else if (sw.isPossessedByInfantry.isBoundingFire && fireAttack.diceRoll.result[0] <= sw.rateOfFire) {
					if (sw.location.terrain.Is(typeof(Wood)) || sw.location.terrain.Is(typeof(Building))) {
						if (sw.Is(typeof(MediumMachineGun)) || sw.Is(typeof(HeavyMachineGun))) {
							swsThatMayBlockLos.Add(sw);
						}
					}
					vM.Log("Support Weapon # " + sw.id + " retains multiple rate of fire"); 	
				} else {
					sw.hasPrepFired = true;
					sw.Refresh();
				}
			}

			
			// Called after every weapon has been checked for malfunction in the loop above.
			fireAttack.RandomSelectMalfunctionedSupportWeapons();

			foreach (Infantry infantry in fireGroup.infantryLosingInherentFirepower) {
				infantry.LoseInherentFirepower();
			}

			// Only a leader-directed group that is new is stored on the scenario.
			if (fireGroup.isDirectedByLeader && fireGroup.isNewFireGroup) {
				ww2t.scenario.AddFireGroup(fireGroup);
			}

			fireAttack.ShowEvent(fireGroup, ww2t.scenario.attacker);
			foreach (SupportWeapon sw in swsThatMayBlockLos) {
				if (!sw.isMalfunctioned && !sw.HasCoveredArc()) {
					sw.SetSWCoveredArc(fireAttack.fireAttackTarget.fireAttackTargetLocations);
					// The blocking event is queued only when the arc direction is neither Up nor
					// Down.
					if (sw.coveredArc.direction != CADirection.Up && sw.coveredArc.direction != CADirection.Down) {
						ww2t.scenario.QueueEvent(new WW2TSetSWCoveredArcEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, sw, fireAttack.fireAttackTarget.fireAttackTargetLocations));
					}
				}
			}

			this.phase.Test_UI(ww2t.guiActor);
		}
		else {
			Log();
		}
	}

	public void Command_AskCanAdvanceFire(string actor, string item) { ShowTooltip(actor, item); }	
}
