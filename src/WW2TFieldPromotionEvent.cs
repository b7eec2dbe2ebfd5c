/// <summary>
/// Field promotion: an attacker MMC that self-rallies may bring forth a leader, decided by the
/// self rally's original dice roll.
/// </summary>
public class WW2TFieldPromotionEvent : WW2TEvent {
	public WW2TFieldPromotionEvent() {
	}

	public WW2TFieldPromotionEvent(bool isBlocking_, string previousActor_) : base(isBlocking_, previousActor_) {
	}

	/// <summary>
	/// Checks whether the self rally of unit with original dice roll drNat promotes a leader.
	/// </summary>
	public static void Probe(WW2T ww2t, int drNat, Unit unit) {
		throw new System.NotImplementedException();
	}
}
