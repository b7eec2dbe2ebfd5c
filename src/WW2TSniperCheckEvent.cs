using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Follows a sniper attack on againstSide in a Location: that side's units there may check for
/// the sniper (CheckSniper) or skip it (DontCheckSniper).
/// </summary>
public class WW2TSniperCheckEvent : WW2TEvent {
	/// <summary>
	/// The side the sniper attacked.
	/// </summary>
	public string againstSide;
	public int locationID;
	/// <summary>
	/// location is not serialized. It is resolved again from locationID after loading.
	/// </summary>
	[XmlIgnore]
	public Location location;
	private CheckSniperRule checkSniperRule;
	private DontCheckSniperRule dontCheckSniperRule;
	private bool haveRulesBeenAdded;

	public WW2TSniperCheckEvent() {
	}

	public WW2TSniperCheckEvent(bool isBlocking_, string againstSide_, Location location_, string previousActor_) : base(isBlocking_, previousActor_) {
		againstSide = againstSide_;
		location = location_;
		locationID = location.id;
	}

	public override void IsInitialized() {
		base.IsInitialized();
		if (location == null) {
			location = ww2t.map.GetLocationByID(locationID);
		}
		hasBeenDisplayed = false;
	}

	public override void Display() {
		ViewEvent viewEvent = new ViewEvent(location);
		viewEvent.AddLine();
		viewEvent.AddValue("Sniper Check", Color.white);
		viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(againstSide), Color.cyan);
		viewEvent.AddLine();
		viewEvent.AddValue("Units in Loc #" + locationID + " may look for the sniper", Color.yellow);
		vM.Display("ShowEventColored", viewEvent, Color.red);
		hasBeenDisplayed = true;
	}

	/// <summary>
	/// The attacked side answers: Check Sniper or Skip Check.
	/// </summary>
	public override void Block() {
		if (!haveRulesBeenAdded) {
			checkSniperRule = new CheckSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
			ww2t.scenarioPlayer.GetCurrentPhase().AddRule(checkSniperRule);
			dontCheckSniperRule = new DontCheckSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
			ww2t.scenarioPlayer.GetCurrentPhase().AddRule(dontCheckSniperRule);
			haveRulesBeenAdded = true;
		}
		ww2t.scenario.actor = againstSide;
		vM.Display("EnableEventSniperCheckMenu", ww2t.scenario.actor == ww2t.guiActor);
		vM.Display("ShowActivePlayerColor", null);
	}

	public override void Free() {
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(checkSniperRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(dontCheckSniperRule);
		ww2t.scenarioPlayer.UnblockEvent(this);
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}
}
