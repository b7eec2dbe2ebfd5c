/// <summary>
/// A flamethrower (FT) support weapon.
/// </summary>
public class Flamethrower : SupportWeapon {
	public Flamethrower() {
	}

	// player initiated creation
	public Flamethrower(string nationality_, string owner_, SWCapability cap, int locationID_) : base(nationality_, owner_, cap, locationID_) {
	}
}
