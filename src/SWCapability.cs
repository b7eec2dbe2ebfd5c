/// <summary>
/// The printed values of a support weapon of a nationality and variant, as the national
/// capabilities chart gives them.
/// </summary>
public class SWCapability {
	public float fp;
	public float range;
	public int rateOfFire;
	public int repairNumber;
	public float pp;
	public float ppDismantled;
}
