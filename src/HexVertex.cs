/// <summary>
/// One of the six corners of a hex, named by the direction of the hexside whose clockwise end
/// it is.
/// </summary>
public class HexVertex {
	public Hex hex;
	public Direction direction;
}
