using System.Collections.Generic;

/// <summary>
/// Checks whether units lose concealment after they act: a concealed unit seen by a known (not
/// concealed) good order enemy unit within 16 hexes loses it. Seen only by concealed enemy units,
/// it keeps it, and the enemy may reveal one of them to unconceal it (RequestRevealEvent).
/// </summary>
public class ConcealmentCheck {
	private WW2T ww2t;
	/// <summary>
	/// The units of the last check seen only by concealed enemy units, with those enemy units.
	/// </summary>
	private Dictionary<Unit, List<Unit>> seenByConcealedEnemy = new Dictionary<Unit, List<Unit>>();

	public ConcealmentCheck(WW2T ww2t_) {
		ww2t = ww2t_;
	}

	public void CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(List<Unit> units) {
		CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(units, true, false);
	}

	/// <summary>
	/// checkLOS false: the units lose concealment whatever sees them (a sniper attack);
	/// isOpenGround: only units in open ground can lose it (assault move, advance).
	/// </summary>
	public void CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(List<Unit> units, bool checkLOS, bool isOpenGround) {
		foreach (Unit unit in units) {
			if (!unit.IsConcealed() || (isOpenGround && !ww2t.terrainChart.IsOpenGround(unit.location.terrain))) {
				continue;
			}
			bool seen = !checkLOS;
			List<Unit> concealedViewers = new List<Unit>();
			if (checkLOS) {
				foreach (Unit enemy in ww2t.scenario.GetListOfUnitsInLOSOf(unit)) {
					if (enemy.IsInGoodOrder() && enemy.location.hex.DistanceFrom(unit.location.hex) <= 16) {
						if (enemy.IsConcealed()) {
							concealedViewers.Add(enemy);
						}
						else {
							seen = true;
						}
					}
				}
			}
			if (seen) {
				unit.Unconceal();
				unit.Refresh();
				ww2t.game.vM.Log("Unit # " + unit.id + " loses concealment");
			}
			else if (concealedViewers.Count > 0) {
				seenByConcealedEnemy[unit] = concealedViewers;
			}
		}
	}

	/// <summary>
	/// Queues, for each of actor's units the last check left concealed although concealed enemy
	/// units see it, the event that lets enemySide reveal one of them to unconceal it.
	/// </summary>
	public void RequestRevealEvent(List<Unit> units, string actor, string enemySide) {
		foreach (Unit unit in units) {
			if (seenByConcealedEnemy.ContainsKey(unit)) {
				ww2t.scenario.QueueEvent(new WW2TRevealUnitEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, enemySide, unit.location, unit, seenByConcealedEnemy[unit]));
			}
		}
	}
}
