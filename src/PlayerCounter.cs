using System.Xml.Serialization;

/// <summary>
/// A counter owned by a side: units, support weapons and snipers. It stands in a location,
/// saved as locationID, and enters play as its setup condition says.
/// </summary>
[XmlInclude(typeof(Sniper))]
[XmlInclude(typeof(Unit))]
[XmlInclude(typeof(SupportWeapon))]
public abstract class PlayerCounter : Counter {
	/// <summary>
	/// The side (Scenario.SCENARIO_ATTACKER or SCENARIO_DEFENDER) that plays the counter.
	/// </summary>
	public string owner;
	public string nationality;
	public SetupCondition setupCondition;
	public int locationID;
	[XmlIgnore]
	public Location location;
	public bool isRemoved;

	/// <summary>
	/// Places a loaded or new counter in the location of its locationID, and finds the setup area
	/// its setup condition names (map counters are registered first).
	/// </summary>
	public override void IsInitialized() {
		base.IsInitialized();
		if (location == null) {
			SetLocation(ww2t.map.GetLocationByID(locationID));
		}
		setupCondition.setupArea = (SetupArea)ww2t.scenario.GetCounterByID(setupCondition.setupAreaID);
	}

	/// <summary>
	/// An infantry leaving play lets its weapons go, so they stay where they lie and no saved
	/// weapon names a holder that is gone (weapons removed with it are gone too).
	/// </summary>
	public override void Remove() {
		base.Remove();
		isRemoved = true;
		if (Is(typeof(Infantry))) {
			foreach (SupportWeapon sw in ((Infantry)this).supportWeapons.ToArray()) {
				sw.DropFromInfantry();
			}
		}
	}

	/// <summary>
	/// Moves the counter off its hex into the location, onto the location's hex.
	/// </summary>
	public virtual void SetLocation(Location location_) {
		if (hex != null) {
			hex.RemoveCounter(this);
		}
		location = location_;
		locationID = location_.id;
		hex = location_.hex;
		hex.AddCounter(this);
	}

	public bool IsOffboard() {
		return hex.IsOffboard();
	}

	public bool IsOnboard() {
		return !IsOffboard();
	}

	/// <summary>
	/// True in the turn the setup condition lets the counter enter.
	/// </summary>
	public bool IsSetupTurn() {
		return ww2t.scenario.turn == setupCondition.turn;
	}

	/// <summary>
	/// Takes the counter out of the actor's selection.
	/// </summary>
	public void Deselect(string actor) {
		ww2t.selection.GetPlayerCounters(actor).Remove(this);
	}

	/// <summary>
	/// The counter's place in the drawn stack of its location; subclasses lower it for concealed
	/// units, one band of 1000 per size.
	/// </summary>
	public virtual int GetSorting() {
		return 0;
	}
}
