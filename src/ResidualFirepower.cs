/// <summary>
/// Residual firepower left in a location by a fire attack on moving units; it attacks units that
/// enter the location later in the movement phase, and is removed when the phase ends.
/// </summary>
public class ResidualFirepower : MapCounter {
	public float firepower;

	public ResidualFirepower() {
	}

	public ResidualFirepower(int locationID_, float firepower_) {
		locationID = locationID_;
		firepower = firepower_;
	}

	/// <summary>
	/// Attacks the units of the last moving stack, which has entered the location; those left
	/// stay in the stack.
	/// </summary>
	public void Resolve() {
		MovingStack movingStack = ww2t.scenario.GetLastMovingStack();
		FireAttack fireAttack = new FireAttack(ww2t, FireAttackType.FirstFire);
		fireAttack.SetupAttackedUnitsAndLocations(ww2t.scenario.defender, movingStack, null);
		fireAttack.ExecuteResidualFirepower(firepower);
		movingStack.SyncUnits(fireAttack.fireAttackTarget.resultingUnits);
	}
}
