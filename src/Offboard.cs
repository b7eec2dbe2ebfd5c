/// <summary>
/// The terrain of the hexes beyond the playing area, where units wait to enter.
/// </summary>
public class Offboard : Terrain2D {
}
