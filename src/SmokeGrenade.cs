/// <summary>
/// Smoke placed in a location by a squad's smoke grenades, removed when the movement phase ends.
/// </summary>
public class SmokeGrenade : MapCounter {
	public int strength;

	public SmokeGrenade() {
	}

	/// <summary>
	/// New smoke has strength 3, the value placing smoke again resets it to.
	/// </summary>
	public SmokeGrenade(int locationID_) {
		locationID = locationID_;
		strength = 3;
	}
}
