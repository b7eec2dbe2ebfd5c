/// <summary>
/// A light machine gun (LMG) support weapon.
/// </summary>
public class LightMachineGun : SupportWeapon {
	public LightMachineGun() {
	}

	// player initiated creation
	public LightMachineGun(string nationality_, string owner_, SWCapability cap, int locationID_) : base(nationality_, owner_, cap, locationID_) {
	}
}
