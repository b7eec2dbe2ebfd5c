/*
 * Holds play while an infantry's owner picks which support weapons to abandon. IsInitialized finds
 * the infantry again from infantryID after loading. Block adds one AbandonSWRule to the current
 * phase and gives the turn to the infantry's owner. Free removes that rule, unblocks the event and
 * hands the turn back to previousActor.
 */
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// An infantry that routs or crawls with more portage than it can carry and holds several support
/// weapons: its owner picks the ones to abandon through AbandonSWRule.
/// </summary>
public class WW2TAbandonSWEvent : WW2TEvent {
	public int infantryID;
	/// <summary>
	/// Not serialized; found again from infantryID after loading.
	/// </summary>
	[XmlIgnore]
	public Infantry infantry;
	private AbandonSWRule abandonSWRule;
	/// <summary>
	/// Keeps Block from adding a second AbandonSWRule if it runs again for the same event.
	/// </summary>
	private bool hasRuleBeenAdded;

	public WW2TAbandonSWEvent() {
	}

	public WW2TAbandonSWEvent(bool isBlocking_, string previousActor_, Infantry infantry_) : base(isBlocking_, previousActor_) {
		infantry = infantry_;
		infantryID = infantry.id;
	}

	public override void IsInitialized() {
		base.IsInitialized();
		if (infantry == null) {
			infantry = (Infantry)ww2t.scenario.GetCounterByID(infantryID);
		}
		// Cleared so the event panel is shown again after initialization.
		hasBeenDisplayed = false;
	}

	public override void Block() {
		if (isBlocking) {
			if (!hasRuleBeenAdded) {
				abandonSWRule = new AbandonSWRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
				ww2t.scenarioPlayer.GetCurrentPhase().AddRule(abandonSWRule);
				hasRuleBeenAdded = true;
			}
			ww2t.scenario.actor = infantry.owner;
			// Only the GUI whose actor owns the infantry gets the menu enabled.
			vM.Display("EnableEventAbandonSW", infantry.owner == ww2t.guiActor);
			vM.Display("ShowActivePlayerColor", null);
		}
	}

	public override void Free() {
		// Precondition: Block has run, since abandonSWRule is only set there.
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(abandonSWRule);
		ww2t.scenarioPlayer.UnblockEvent(this);
		ww2t.scenario.actor = previousActor;
		// Runs after the actor is restored, so the refreshed phase sees previousActor.
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	public override void Display() {
		ViewEvent viewEvent = new ViewEvent(infantry.location);
		viewEvent.AddLine();
		viewEvent.AddValue("Abandon Support Weapon", Color.white);
		viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(infantry.owner), Color.cyan);
		viewEvent.AddLine();
		viewEvent.AddValue("Infantry # " + infantry.id + " in Loc #" + infantry.location.id + " carries too many PP", Color.yellow);
		viewEvent.AddLine();
		viewEvent.AddValue(Tooltip.TOOLTIP_ABANDON_SW_PP);
		vM.Display("ShowEventColored", viewEvent, Color.red);
		hasBeenDisplayed = true;
	}
}
