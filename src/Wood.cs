/// <summary>
/// Woods terrain.
/// </summary>
public class Wood : Terrain2D {
}
