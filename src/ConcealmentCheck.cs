using System.Collections.Generic;

/// <summary>
/// Checks whether units lose concealment after they act, and asks the enemy whether to reveal
/// them.
/// </summary>
public class ConcealmentCheck {
	private WW2T ww2t;

	public ConcealmentCheck(WW2T ww2t_) {
		ww2t = ww2t_;
	}

	public void CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(List<Unit> units) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// checkLOS false: the units lose concealment whatever sees them (a sniper attack);
	/// isOpenGround: they acted in open ground.
	/// </summary>
	public void CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(List<Unit> units, bool checkLOS, bool isOpenGround) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Queues the event that lets enemySide reveal the units of actor it may reveal.
	/// </summary>
	public void RequestRevealEvent(List<Unit> units, string actor, string enemySide) {
		throw new System.NotImplementedException();
	}
}
