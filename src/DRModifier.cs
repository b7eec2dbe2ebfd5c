/// <summary>
/// One named modifier of a dice roll, such as the leadership of a leader or the +1 of a CX unit.
/// </summary>
public class DRModifier {
	public static string LEADERSHIP_NAME = "Leadership";

	public string name;
	public float value;

	public DRModifier() {
	}

	public DRModifier(string name_, float value_) {
		name = name_;
		value = value_;
	}

	public static DRModifier LEADERSHIP(float value) {
		return new DRModifier(LEADERSHIP_NAME, value);
	}

	/// <summary>
	/// A CX (exhausted) unit adds +1.
	/// </summary>
	public static DRModifier CX() {
		return new DRModifier("CX", 1f);
	}

	public static DRModifier BROKEN(float value) {
		return new DRModifier("Broken", value);
	}

	public static DRModifier PINNED(float value) {
		return new DRModifier("Pinned", value);
	}

	public static DRModifier THROWN_DC(float value) {
		return new DRModifier("Thrown DC", value);
	}
}
