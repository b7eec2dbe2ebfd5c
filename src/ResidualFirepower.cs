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
	/// Attacks the units that have entered the location.
	/// </summary>
	public void Resolve() {
		throw new System.NotImplementedException();
	}
}
