/// <summary>
/// The direction a support weapon's covered arc points: one of the six hexside directions (the
/// values of Direction), or Up or Down, to another level of the weapon's own hex. An arc pointing
/// Up or Down is set without the covered arc event.
/// </summary>
public enum CADirection {
	N,
	NE,
	SE,
	S,
	SW,
	NW,
	Up,
	Down
}
