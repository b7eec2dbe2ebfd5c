/// <summary>
/// Road terrain.
/// </summary>
public class Road : Terrain2D {
}
