/// <summary>
/// A medium machine gun (MMG) support weapon; it can be dismantled.
/// </summary>
public class MediumMachineGun : SupportWeapon {
	public MediumMachineGun() {
	}

	// player initiated creation
	public MediumMachineGun(string nationality_, string owner_, SWCapability cap, int locationID_) : base(nationality_, owner_, cap, locationID_) {
	}
}
