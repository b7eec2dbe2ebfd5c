using System.Xml.Serialization;

/// <summary>
/// A result shown on the event panel, queued in the scenario. A blocking event holds play until a
/// player answers it through the rules it adds in Block; Free ends it.
/// </summary>
[XmlInclude(typeof(WW2TAbandonSWEvent))]
[XmlInclude(typeof(WW2TFieldPromotionEvent))]
[XmlInclude(typeof(WW2TInspectScenarioOBEvent))]
[XmlInclude(typeof(WW2TLLMCEvent))]
[XmlInclude(typeof(WW2TLLTCEvent))]
[XmlInclude(typeof(WW2TMFExpenditureInMovementPhaseEvent))]
[XmlInclude(typeof(WW2TResidualFirepowerEvent))]
[XmlInclude(typeof(WW2TRevealUnitEvent))]
[XmlInclude(typeof(WW2TRoutEvent))]
[XmlInclude(typeof(WW2TSearchCasualtyEvent))]
[XmlInclude(typeof(WW2TSearchEvent))]
[XmlInclude(typeof(WW2TSetSWCoveredArcEvent))]
[XmlInclude(typeof(WW2TSetupSniperEvent))]
[XmlInclude(typeof(WW2TSetupUnitsEvent))]
[XmlInclude(typeof(WW2TSniperCheckEvent))]
[XmlInclude(typeof(WW2TSniperEvent))]
public class WW2TEvent : AbstractFact {
	public static bool BLOCKING = true;
	public static bool NON_BLOCKING = false;

	public bool isBlocking;
	/// <summary>
	/// The side that acted before the event, given the turn back when the event is freed.
	/// </summary>
	public string previousActor;
	public bool hasBeenDisplayed;

	public WW2TEvent() {
	}

	public WW2TEvent(bool isBlocking_, string previousActor_) {
		isBlocking = isBlocking_;
		previousActor = previousActor_;
	}

	public virtual void Display() {
		hasBeenDisplayed = true;
	}

	public virtual void Block() {
	}

	public virtual void Free() {
	}
}
