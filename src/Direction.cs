/// <summary>
/// The six directions of a hex, clockwise from north. Their values are those of the same
/// directions in LocationDirection, and index HexCubeCoord.CUBE_DIRECTIONS.
/// </summary>
public enum Direction {
	N = 0,
	NE = 1,
	SE = 2,
	S = 3,
	SW = 4,
	NW = 5
}
