using UnityEngine;

/// <summary>
/// A sniper attack against againstSide, triggered by a roll of that side: the sniper's owner
/// targets it (or forfeits the attack and moves the sniper), the sniper's dr deciding the effect.
/// </summary>
public class WW2TSniperEvent : WW2TEvent {
	public string againstSide;
	/// <summary>
	/// The sniper's dr: 1 kills or breaks the target, any other value wounds or pins it.
	/// </summary>
	public int dr;
	private TargetSniperRule targetSniperRule;
	private ForfeitAndPlaceSniperRule forfeitAndPlaceSniperRule;
	private bool haveRulesBeenAdded;

	public WW2TSniperEvent() {
	}

	public WW2TSniperEvent(bool isBlocking_, string previousActor_, string againstSide_, int dr_) : base(isBlocking_, previousActor_) {
		againstSide = againstSide_;
		dr = dr_;
	}

	/// <summary>
	/// Tests whether the original dice roll dr of a check made by owner's unit in the Location
	/// activates the enemy sniper: it does when dr equals the enemy's sniper activation number
	/// (SAN) and its sniper is not pinned. The attack is queued with the sniper's dr.
	/// </summary>
	public static void Probe(WW2T ww2t, string owner, int dr, Location location) {
		string sniperSide = ww2t.scenario.GetOtherSide(owner);
		int san = sniperSide == Scenario.SCENARIO_ATTACKER ? ww2t.scenario.sanAttacker : ww2t.scenario.sanDefender;
		Counter sniper = ww2t.scenario.counters.Find(c => c.Is(typeof(Sniper)) && ((Sniper)c).owner == sniperSide);
		if (dr == san && sniper != null && !((Sniper)sniper).isPinned) {
			ww2t.game.vM.Log("DR " + dr + " in Loc #" + location.id + " equals the SAN " + san + ": the " + ww2t.scenario.GetNationalityBySide(sniperSide) + " sniper is activated");
			ww2t.scenario.QueueEvent(new WW2TSniperEvent(BLOCKING, ww2t.scenario.actor, owner, ww2t.dice.Roll(1).sum));
		}
	}

	public override void IsInitialized() {
		base.IsInitialized();
		hasBeenDisplayed = false;
	}

	public override void Display() {
		ViewEvent viewEvent = new ViewEvent(ww2t.scenario.GetSniper(ww2t.scenario.GetOtherSide(againstSide)).location);
		viewEvent.AddLine();
		viewEvent.AddValue("Sniper activated", Color.white);
		viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.GetOtherSide(againstSide)), Color.cyan);
		viewEvent.AddLine();
		viewEvent.AddValue("Sniper dr " + dr + " against " + ww2t.scenario.GetNationalityBySide(againstSide), Color.yellow);
		vM.Display("ShowEventColored", viewEvent, Color.red);
		hasBeenDisplayed = true;
	}

	/// <summary>
	/// The sniper's owner answers: Target Sniper or Forfeit &amp; Place Sniper. A leader the sniper
	/// hits is lost to the units of his Location.
	/// </summary>
	public override void Block() {
		ww2t.llmcMode = LLMCMode.Location;
		if (!haveRulesBeenAdded) {
			targetSniperRule = new TargetSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
			ww2t.scenarioPlayer.GetCurrentPhase().AddRule(targetSniperRule);
			forfeitAndPlaceSniperRule = new ForfeitAndPlaceSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
			ww2t.scenarioPlayer.GetCurrentPhase().AddRule(forfeitAndPlaceSniperRule);
			haveRulesBeenAdded = true;
		}
		ww2t.scenario.actor = ww2t.scenario.GetOtherSide(againstSide);
		vM.Display("EnableEventSniperMenu", ww2t.scenario.actor == ww2t.guiActor);
		vM.Display("ShowActivePlayerColor", null);
	}

	public override void Free() {
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(targetSniperRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(forfeitAndPlaceSniperRule);
		ww2t.scenarioPlayer.UnblockEvent(this);
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}
}
