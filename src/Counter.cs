using System.Xml.Serialization;

/// <summary>
/// A counter of the scenario, kept in Scenario.counters and saved with it: map counters (setup
/// areas, residual firepower, smoke) and player counters (units, support weapons, snipers). It
/// sits on a hex; the id is given by Scenario.AddCounter.
/// </summary>
[XmlInclude(typeof(MapCounter))]
[XmlInclude(typeof(SetupArea))]
[XmlInclude(typeof(ResidualFirepower))]
[XmlInclude(typeof(SmokeGrenade))]
[XmlInclude(typeof(PlayerCounter))]
[XmlInclude(typeof(Sniper))]
[XmlInclude(typeof(Unit))]
[XmlInclude(typeof(Dummy))]
[XmlInclude(typeof(Infantry))]
[XmlInclude(typeof(MMC))]
[XmlInclude(typeof(Squad))]
[XmlInclude(typeof(HalfSquad))]
[XmlInclude(typeof(SMC))]
[XmlInclude(typeof(Leader))]
[XmlInclude(typeof(SupportWeapon))]
[XmlInclude(typeof(LightMachineGun))]
[XmlInclude(typeof(MediumMachineGun))]
[XmlInclude(typeof(HeavyMachineGun))]
[XmlInclude(typeof(Flamethrower))]
[XmlInclude(typeof(DemolitionCharge))]
public abstract class Counter : AbstractFact {
	/// <summary>
	/// The id of no counter.
	/// </summary>
	public static int NONE = -1;

	public int id;
	[XmlIgnore]
	public Hex hex;

	/// <summary>
	/// Called after the counter's state changed. The views draw the counters from the hexes'
	/// lists, so the base has nothing to redraw; subclasses pass it on to what they carry.
	/// </summary>
	public virtual void Refresh() {
	}

	/// <summary>
	/// Hides the counter from the other side (a unit) or from the map (a setup area once setup is
	/// over); each kind of counter says what that means for it.
	/// </summary>
	public virtual void Hide() {
	}
}
