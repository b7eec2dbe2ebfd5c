/// <summary>
/// A dummy counter: a concealed stand-in with no strength of its own, bought with a setup area's
/// concealment points and removed when revealed.
/// </summary>
public class Dummy : Unit {
	public Dummy() {
	}

	public Dummy(string nationality_, string owner_, int locationID_, SetupCondition setupCondition_) {
		nationality = nationality_;
		owner = owner_;
		locationID = locationID_;
		setupCondition = setupCondition_;
		// A dummy is a concealment counter: it enters play concealed.
		isConcealed = true;
	}

	public override void Unconceal() {
		RemoveFromPlay();
	}
}
