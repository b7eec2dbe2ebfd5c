using System.Xml.Serialization;

/// <summary>
/// A counter that belongs to the map rather than to a side (setup area, residual firepower,
/// smoke), placed in one location. Scenario.IsInitialized registers map counters before the
/// player counters, so a player counter can find its setup area when it is loaded.
/// </summary>
[XmlInclude(typeof(SetupArea))]
[XmlInclude(typeof(ResidualFirepower))]
[XmlInclude(typeof(SmokeGrenade))]
public abstract class MapCounter : Counter {
	public int locationID;
	[XmlIgnore]
	public Location location;

	/// <summary>
	/// Puts the counter on the hex of its location.
	/// </summary>
	public override void IsInitialized() {
		base.IsInitialized();
		location = ww2t.map.GetLocationByID(locationID);
		hex = location.hex;
		hex.AddCounter(this);
	}
}
