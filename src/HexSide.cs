/// <summary>
/// One of the six sides of a hex, with the terrain along it (a road, a wall ...) as a key of
/// Map.terrainByID.
/// </summary>
public class HexSide {
	public Hex hex;
	public Direction direction;
	public int terrainID;
}
