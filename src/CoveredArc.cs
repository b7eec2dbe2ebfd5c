/// <summary>
/// The covered arc of a support weapon: the direction it covers and whether it is a valid arc
/// over the locations the weapon attacked. Saved with its weapon.
/// </summary>
public class CoveredArc {
	public CADirection direction;
	public bool isValid;

	/// <summary>
	/// Turns the arc one step in the direction named by the Turn CA buttons.
	/// </summary>
	public void Turn(string direction_) {
		throw new System.NotImplementedException();
	}
}
