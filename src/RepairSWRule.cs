/*
 * Lets an Infantry unit try to repair a malfunctioned support weapon it holds with a single die
 * roll. Test looks for exactly one selected Infantry and the first of its weapons that is also
 * selected. It then checks the scenario's list of past infantry/weapon attempts. Command_RepairSW
 * runs Test again, rolls, and adds the pair to that list whatever the result. The three fields
 * below are set by Test and read by the command.
 */
using System.Collections.Generic;


public class RepairSWRule : AbstractPhaseRule
{


	public RepairSWRule (Phase phase_) : base (phase_)
	{
		priority = 180;

	}

	public override void IsInitialized(){
		base.IsInitialized();
	}

	public override bool Test_UI(string actor){
		bool result = Test(actor);
		if(result){
			vM.Display("EnableButton", new object[]{"Repair Support Weapon"});
			tooltip = "Repair SW with dr <= Repair Number";
		}
		else {
			vM.Display("DisableButton", new object[]{"Repair Support Weapon"});
		}

		return result;
	}

	/// <summary>
	/// repairAttempts counts this unit's recorded attempts on any weapon and is tallied in Test.
	/// </summary>
	Infantry repairingInfantry;
	SupportWeapon repairedSupportWeapon;
	int repairAttempts;

	public override bool Test(string actor){
		
		canDo =  base.Test(actor);

		// Precondition, select SW
		if(canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0){
			tooltip =  Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
			canDo = false;
		}

		if(canDo){
			List<PlayerCounter> selectedPlayerCounters =  ww2t.selection.GetPlayerCounters(actor, actor);
			repairingInfantry = null;
			repairedSupportWeapon = null;
			repairAttempts = 0;
			// Counters that are not Infantry, such as the selected weapon itself, pass through
			// this loop unchanged. An offboard counter or a second Infantry stops the loop.
			foreach(PlayerCounter counter in  selectedPlayerCounters){
				// Offboard #SW cannot be repaired or mounted or dropped
				if(counter.IsOffboard()){
					tooltip = Tooltip.TOOLTIP_OFFBOARD;
					canDo = false;
					break;
				}
				else if(counter.Is(typeof(Infantry))){
					if(repairingInfantry != null){
						
						tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
						canDo = false;
						break;
					}
					repairingInfantry = (Infantry) counter;
					if(repairingInfantry.supportWeapons.Count == 0){
						
						tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
						canDo = false;
						break;
					}
					// Only the unit's first weapon that is also selected is considered. If that
					// weapon is not malfunctioned, the request fails even when another selected
					// weapon is.
					foreach(SupportWeapon sw in repairingInfantry.supportWeapons){
						if(ww2t.selection.IsPlayerCounterSelected(actor, sw)){
							if(!sw.isMalfunctioned){
								tooltip = Tooltip.TOOLTIP_REPAIR_SW_SELECT_MALFUNCTIONED_SW;
								canDo = false;
								break;
							}
							repairedSupportWeapon = sw;
							break;
						}
					}
					if(!canDo) break;
					if(repairedSupportWeapon == null ){
						tooltip =  Tooltip.TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT;
						canDo = false;
						break;
					}
				}
			}
		}
		// Other checks
		if(canDo){
			if(repairingInfantry == null || repairedSupportWeapon == null){
				tooltip =  Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
				canDo = false;
			}
		}

		if(canDo){
			// Every recorded pair for this unit counts toward its limit. The loop stops early only
			// when this exact unit and weapon were already tried.
			foreach(KeyPair pair in ww2t.scenario.infantrySWRepairAttempts){
				if(pair.x ==repairingInfantry.id){
					repairAttempts ++;
					if(pair.y == repairedSupportWeapon.id){
						tooltip =  Tooltip.TOOLTIP_REPAIR_SW_ALREADY_TRIED;
						canDo = false;
						break;
					}
				}
			}
		}
		if(canDo){
			bool tooManyAttempts = false;
			// A Squad may make two attempts, and a HalfSquad or SMC may make one; other Infantry
			// types have no limit here. For example, a Squad with two recorded pairs is refused.
			if(repairingInfantry.Is(typeof(Squad))){
				if(repairAttempts >= 2){
					tooManyAttempts = true;
				} 
			} 
			else if(repairingInfantry.Is(typeof(HalfSquad)) || repairingInfantry.Is(typeof(SMC))){
				if(repairAttempts >= 1){
					tooManyAttempts = true;
				} 
			}
			if(tooManyAttempts){
				tooltip =  Tooltip.TOOLTIP_REPAIR_SW_TOO_MANY_REPAIR_ATTEMPTS;
				canDo = false;
			}
			
		}

		return canDo;
	}

	public void Command_RepairSW(string actor){
		if (Test(actor)) {
			DiceRoll diceRoll =  ww2t.dice.Roll(1);
			int dr = diceRoll.sum;
			vM.Log("Repair attempt for Support Weapon #" + repairedSupportWeapon.id + " with dr " + dr);
			// Success is checked before destruction. With repair number 3, a dr of 1 to 3 repairs,
			// 4 or 5 fails, and 6 destroys. With a repair number of 6 or more, a 6 counts as
			// success.
			if(dr <= repairedSupportWeapon.repairNumber){
				repairedSupportWeapon.Repair();
				vM.Log("Support Weapon # " + repairedSupportWeapon.id + " repaired successfully");
			} else if (dr == 6){
				repairedSupportWeapon.Destroy();
				vM.Log("Support Weapon # " + repairedSupportWeapon.id + " destroyed in repair attempt");
			} else {
				vM.Log("Repair attempt failed");
			}
			ww2t.scenario.infantrySWRepairAttempts.Add(new KeyPair(repairingInfantry.id, repairedSupportWeapon.id));
			phase.Test_UI(ww2t.guiActor);
		} else{
			vM.Log(tooltip, Game.LOG_TYPE_ERROR);
		}
	}

	public void Command_AskCanRepairSW(string actor, string item) {
		ShowTooltip(actor, item);
	}
}
