using UnityEngine;

/// <summary>
/// Answers the sniper check event: the attacked side, when it has a good order infantry unit in
/// the attacked Location that is neither pinned nor TI and has neither moved nor fired, looks for
/// the enemy sniper with a dr: 1 kills it (its side's SAN drops by one), 2 pins it for the rest of
/// the player turn, more finds nothing.
/// </summary>
public class CheckSniperRule : AbstractPhaseRule {
	private WW2TSniperCheckEvent sniperCheckEvent;

	public CheckSniperRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		priority = 160;
		ww2tEvent = ww2tEvent_;
		sniperCheckEvent = (WW2TSniperCheckEvent)ww2tEvent_;
	}

	public override bool Test_UI(string actor) {
		bool canDo_ = Test(actor);
		if (canDo_) {
			vM.Display("EnableButton", "Check Sniper");
			tooltip = "Look for the Sniper: dr 1 kills it, 2 pins it";
		}
		else {
			vM.Display("DisableButton", "Check Sniper");
		}
		return canDo_;
	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);
		if (canDo && !sniperCheckEvent.location.GetUnits(actor).Exists(u => u.Is(typeof(Infantry)) && u.IsInGoodOrder() && !u.isPinned && !u.isTemporarilyImmobilized && !u.hasMoved && !u.hasFired)) {
			tooltip = "No Good Order unit in the attacked location that has neither moved nor fired";
			canDo = false;
		}
		return canDo;
	}

	public void Command_CheckSniper(string actor) {
		if (Test(actor)) {
			Sniper sniper = ww2t.scenario.GetSniper(ww2t.scenario.GetOtherSide(actor));
			int dr = ww2t.dice.Roll(1).sum;
			string result = "Sniper not found";
			if (dr == 1) {
				sniper.KillInAction();
				result = "Sniper killed, SAN -1";
			}
			else if (dr == 2) {
				sniper.Pin();
				result = "Sniper pinned for the rest of the Player Turn";
			}
			ViewEvent viewEvent = new ViewEvent(sniperCheckEvent.location);
			viewEvent.AddLine();
			viewEvent.AddValue("Sniper Check", Color.black);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();
			viewEvent.AddValue("dr " + dr + ": " + result, Color.red);
			vM.Display("ShowEvent", viewEvent);
			vM.Log("Sniper Check dr " + dr + ": " + result);
			sniperCheckEvent.Free();
		}
		else {
			Log();
		}
	}

	public void Command_AskCanCheckSniper(string actor, string item) {
		ShowTooltip(actor, item);
	}
}
