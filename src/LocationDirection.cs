/// <summary>
/// Where a location lies seen from another: across one of the six hexsides (the values of
/// Direction), in the same hex on the same level, or up or down a level in the same hex.
/// </summary>
public enum LocationDirection {
	N = 0,
	NE = 1,
	SE = 2,
	S = 3,
	SW = 4,
	NW = 5,
	Same = 6,
	Up = 7,
	Down = 8
}
