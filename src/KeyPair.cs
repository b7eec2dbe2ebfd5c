/// <summary>
/// A pair of ints, such as (infantry id, support weapon id) of a recovery or repair attempt, or
/// (row, column) of a cell of the counters inspector. Equal pairs are the same key.
/// </summary>
public class KeyPair {
	public int x;
	public int y;

	public KeyPair() {
	}

	public KeyPair(int x_, int y_) {
		x = x_;
		y = y_;
	}

	public override bool Equals(object o) {
		KeyPair other = o as KeyPair;
		return other != null && other.x == x && other.y == y;
	}

	public override int GetHashCode() {
		return System.HashCode.Combine(x, y);
	}
}
