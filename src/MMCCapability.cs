/// <summary>
/// The printed values of a multi-man counter (squad or half squad) of a nationality, class and
/// variant, as the national capabilities chart gives them.
/// </summary>
public class MMCCapability {
	public string clazz;
	public string variant;
	public float fp;
	public float range;
	public int morale;
	public bool assaultFire;
	public bool sprayingFire;
	public float elr;
	public int brokenMorale;
	public int smokePlacementExponent;
	public int bpv;
}
