/// <summary>
/// The kind of fire attack, after the phase or weapon that makes it.
/// </summary>
public enum FireAttackType {
	PrepFire,
	FirstFire,
	FinalFire,
	AdvancingFire,
	PlacedDC,
	ThrownDC
}
