/// <summary>
/// The direction a support weapon's covered arc points. An arc pointing Up or Down, to another
/// level of the weapon's own hex, is set without the covered arc event.
/// </summary>
public enum CADirection {
	Up,
	Down
}
