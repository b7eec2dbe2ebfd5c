/// <summary>
/// A heavy machine gun (HMG) support weapon; it can be dismantled.
/// </summary>
public class HeavyMachineGun : SupportWeapon {
	public HeavyMachineGun() {
	}

	// player initiated creation
	public HeavyMachineGun(string nationality_, string owner_, SWCapability cap, int locationID_) : base(nationality_, owner_, cap, locationID_) {
	}
}
