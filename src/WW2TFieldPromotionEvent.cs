using UnityEngine;

/// <summary>
/// Field promotion: an attacker MMC that self-rallies may bring forth a leader, decided by the
/// self rally's original dice roll: an original 2 gives its side a 7-0 leader in its location,
/// shown on the event panel.
/// </summary>
public class WW2TFieldPromotionEvent : WW2TEvent {
	public int unitID;

	public WW2TFieldPromotionEvent() {
	}

	public WW2TFieldPromotionEvent(bool isBlocking_, string previousActor_) : base(isBlocking_, previousActor_) {
	}

	/// <summary>
	/// Checks whether the self rally of unit with original dice roll drNat promotes a leader.
	/// </summary>
	public static void Probe(WW2T ww2t, int drNat, Unit unit) {
		if (drNat == 2) {
			WW2TFieldPromotionEvent e = new WW2TFieldPromotionEvent(NON_BLOCKING, ww2t.scenario.actor);
			e.unitID = unit.id;
			ww2t.scenario.QueueEvent(e);
		}
	}

	public override void Display() {
		Unit unit = (Unit)ww2t.GetCounterByID(unitID);
		Leader leader = new Leader(unit.nationality, unit.owner, ww2t.nationalCapabilitiesChart.GetSMCCapability(unit.nationality, typeof(Leader).ToString(), "7", "0"), unit.locationID);
		ww2t.scenario.AddCounter(leader);
		leader.Refresh();
		ViewEvent viewEvent = new ViewEvent(unit.location);
		viewEvent.AddLine();
		viewEvent.AddValue("Field Promotion", Color.black);
		viewEvent.AddValue(unit.nationality, Color.blue);
		viewEvent.AddLine();
		viewEvent.AddValue("Leader #" + leader.id + " 7-0 joins Unit #" + unit.id, Color.black);
		vM.Display("ShowEvent", viewEvent);
		vM.Log("Field Promotion: Leader #" + leader.id + " created in Location #" + unit.locationID);
		hasBeenDisplayed = true;
	}
}
