/// <summary>
/// An ordered pair of units, the key of the line of sight hindrance between them. Pairs of the
/// same two units in the same order are the same key.
/// </summary>
public class UnitKeyPair {
	private Unit a;
	private Unit b;

	public UnitKeyPair(Unit a_, Unit b_) {
		a = a_;
		b = b_;
	}

	public override bool Equals(object o) {
		UnitKeyPair other = o as UnitKeyPair;
		return other != null && other.a == a && other.b == b;
	}

	public override int GetHashCode() {
		return System.HashCode.Combine(a, b);
	}
}
