using System.Xml.Serialization;

/// <summary>
/// Follows a sniper attack on againstSide in a Location: the check that may then be made against
/// the sniper (CheckSniper) or skipped (DontCheckSniper).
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
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Would add the CheckSniper rule, which src does not hold yet, and DontCheckSniperRule.
	/// </summary>
	public override void Block() {
		throw new System.NotImplementedException();
	}

	public override void Free() {
		throw new System.NotImplementedException();
	}
}
