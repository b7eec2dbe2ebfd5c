/*
 * Lets the attacker detonate a demolition charge that is operably placed, attacking defender units
 * in its location. Each Test builds a new FireGroup and FireAttack, adds the charge, checks the
 * group and determines TEM. Command_ResolvePlacedDC runs Test again, executes the attack and then
 * destroys the charge.
 */
using System.Collections.Generic;

public class ResolvePlacedDCRule : AbstractPhaseRule {
	private FireAttack fireAttack;
	private FireGroup fireGroup;
	private DemolitionCharge dc;

	public ResolvePlacedDCRule (Phase phase_) : base (phase_)
	{
		priority = 130;
	}

	public override void IsInitialized(){
		base.IsInitialized();
	}

	public override bool Test_UI(string actor)
	{
		bool result = Test(actor);
		if(result){
			vM.Display("EnableButton", new object[]{"Resolve Placed Demolition Charge"});
			// The enabled tooltip comes from the attack that Test just built, so Test must run
			// before this line.
			tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
		}
		else {
			vM.Display("DisableButton", new object[]{"Resolve Placed Demolition Charge"});
		}

		return result;
	}

	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		// This check runs even when base.Test failed, so a non-attacker always gets this tooltip.
		if(actor != ww2t.scenario.attacker){
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_PLAYER;
			canDo = false;
		}
		if(canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0){
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_DC_SELECT;
			canDo = false;
		}
		if(canDo){
			dc = null;
			fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
			List<SupportWeapon> sws = ww2t.selection.GetSupportWeapons(actor, actor);
			// canDo is reset here and set again only by the first selected charge that is operably
			// placed. Charges that are not placed are skipped.
			canDo = false;
			foreach(SupportWeapon sw in sws){
				if(sw.Is(typeof(DemolitionCharge))){
					dc = (DemolitionCharge) sw;
					if(dc.isOperablyPlaced){
						canDo = true;
						break;
					}
				}
			}
			if(!canDo){
				tooltip = Tooltip.TOOLTIP_ADV_FIRE_DC_NOT_OPERABLY_PLACED;
				canDo = false;
			}
		}
		if(canDo){
			fireAttack = new FireAttack(ww2t, FireAttackType.PlacedDC);
			// Both calls can clear canDo and replace the tooltip through their ref arguments,
			// which is why every later step is guarded by canDo.
			fireAttack.SetupAttackedUnitsInDCLocation(actor, null, dc.location, ww2t.scenario.defender, ref canDo, ref tooltip);
		}
		if(canDo){
			fireGroup.AddSupportWeapon(dc, ref canDo, ref tooltip, fireAttack);
		}
		if(canDo && fireGroup.sws.Count == 0){
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_DC_SELECT;
			canDo = false;
		}
		if(canDo){
			fireGroup.TestValidity(ref canDo, ref tooltip, fireAttack);
		}
		if(canDo){
			fireAttack.DetermineTEM(fireGroup);
		}

		return canDo;
	}

	public void Command_ResolvePlacedDC(string actor){
		if (Test(actor)) {
			fireAttack.ExecuteDC(fireGroup, ww2t.scenario.attacker, LLMCMode.Location);
			dc.Destroy();
			phase.Test_UI(ww2t.guiActor);
		}
		else{
			Log();
		}
	}

	public void Command_AskCanResolvePlacedDC(string actor, string item) {
		ShowTooltip(actor, item);
	}
}
