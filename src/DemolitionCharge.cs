/// <summary>
/// A demolition charge (DC) support weapon: placed into an adjacent location during movement and
/// set off in the advancing fire phase, or thrown. What its carrier was when placing or throwing
/// it is kept for the attack.
/// </summary>
public class DemolitionCharge : SupportWeapon {
	public bool isIntendedToPlace;
	/// <summary>
	/// The id of the location the charge is placed into.
	/// </summary>
	public int placedLocation;
	public bool isOperablyPlaced;
	public bool ownerWasCX;
	public bool ownerWasElite;
	public bool dcWasCaptured;

	public DemolitionCharge() {
	}

	// player initiated creation
	public DemolitionCharge(string nationality_, string owner_, SWCapability cap, int locationID_) : base(nationality_, owner_, cap, locationID_) {
	}
}
