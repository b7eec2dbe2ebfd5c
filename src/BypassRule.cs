using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bypass movement: a stack moves along a hexside of an obstacle hex (woods, building) instead of
/// entering it, paying the chart's bypass MF, and may then only enter the hexes next to the
/// bypassed hexside. The player selects the units and the hexside of the obstacle hex, which must
/// start at a corner of the units' hex; the stack then stands in the obstacle hex's location.
/// </summary>
public class BypassRule : AbstractPhaseRule {
	public float mfCost;

	private Location location;
	private Location originLocation;
	private int hexSide;
	private int bypassDirection;
	private List<Unit> movingUnits;
	private MovingStackQuery movingStackQuery;

	public BypassRule(Phase phase_) : base(phase_) {
		priority = 140;
	}

	public override bool Test_UI(string actor) {
		bool canPass = Test(actor);
		if (canPass) {
			vM.Display("EnableButton", "Bypass");
			tooltip = "Bypass the obstacle hex along the selected hexside for MF cost " + mfCost;
		}
		else {
			vM.Display("DisableButton", "Bypass");
		}
		return canPass;
	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);
		if (canDo && actor != ww2t.scenario.attacker) {
			tooltip = Tooltip.TOOLTIP_MOVEMENT_PLAYER;
			canDo = false;
		}
		if (canDo && (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0 || ww2t.selection.GetHexSides(actor).Count != 1)) {
			tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_AND_STACK;
			canDo = false;
		}
		if (canDo) {
			HexSide side = ww2t.selection.GetHexSides(actor)[0];
			location = side.hex.GetLocation();
			hexSide = (int)side.direction;
			movingUnits = new List<Unit>();
			originLocation = null;
			mfCost = 0;
			foreach (PlayerCounter pc in ww2t.selection.GetPlayerCounters(actor, actor)) {
				if (pc.IsOffboard()) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
					canDo = false;
					break;
				}
				if (originLocation == null) {
					originLocation = pc.location;
					// The hexside must run from a corner of the origin hex: the origin lies next to
					// one of its ends, and the stack travels towards the other.
					int origin = originLocation.IsADJACENT(location) ? (int)location.GetLocationDirectionTo(originLocation) : -1;
					bypassDirection = origin == (hexSide + 5) % 6 ? (hexSide + 1) % 6 : origin == (hexSide + 1) % 6 ? (hexSide + 5) % 6 : -1;
					if (bypassDirection < 0 || !ww2t.terrainChart.IsObstacle(location.terrain)) {
						tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT;
						canDo = false;
						break;
					}
				}
				else if (originLocation != pc.location) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
					canDo = false;
					break;
				}
				if (pc.Is(typeof(SupportWeapon))) {
					if (!((SupportWeapon)pc).isPossessed) {
						tooltip = Tooltip.TOOLTIP_MOVEMENT_DESELECT_UNPOSSESSED_SUPPORT_WEAPON;
						canDo = false;
						break;
					}
					continue;
				}
				Unit unit = (Unit)pc;
				tooltip = unit.hasMoveEnded ? Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED : unit.isPinned ? Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED
					: unit.hasPrepFired ? Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED : unit.isBoundingFire ? Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE
					: unit.isBroken ? Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN : unit.isTemporarilyImmobilized ? Tooltip.TOOLTIP_MOVEMENT_UNIT_TI : null;
				if (tooltip != null) {
					canDo = false;
					break;
				}
				mfCost = ww2t.terrainChart.GetMF("bypass") + location.stackingLimit.SimulateAddCounter(unit);
				if (unit.mf < mfCost) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF: " + mfCost;
					canDo = false;
					break;
				}
				movingUnits.Add(unit);
			}
			if (canDo && movingUnits.Count == 0) {
				tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT;
				canDo = false;
			}
		}
		// The stack stands in the bypassed hex, so no enemy may be there.
		if (canDo && location.GetUnits(ww2t.scenario.defender).Count > 0) {
			tooltip = Tooltip.TOOLTIP_MOVEMENT_ENEMY_UNITS_IN_LOCATION;
			canDo = false;
		}
		if (canDo) {
			movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
			if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit) {
				tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
				canDo = false;
			}
			else if (ww2t.scenario.GetLastUnfinishedBypassStack() != null) {
				tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
				canDo = false;
			}
			else if (ww2t.scenario.GetLastUnfinishedDashStack() != null) {
				tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
				canDo = false;
			}
		}
		return canDo;
	}

	public void Command_Bypass(string actor) {
		if (Test(actor)) {
			MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);
			mfCost = 0;
			foreach (Unit unit in movingStack.GetUnits()) {
				float entryCost = ww2t.terrainChart.GetMF("bypass") + location.stackingLimit.SimulateAddCounter(unit);
				unit.Move(entryCost, location);
				mfCost = Mathf.Max(entryCost, mfCost);
			}
			movingStack.Bypass(location, hexSide, bypassDirection, mfCost);
			ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
			concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits());
			concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
			movingStack.SyncUnits(movingStack.GetUnits());
			ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, location));
			ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Bypass", originLocation, location, mfCost));
			ww2t.inspection.InspectPlayerCountersNew(location.hex);
			ww2t.selection.DeselectAllLocations(actor);
			ww2t.selection.GetHexSides(actor).Clear();
			phase.Test_UI(ww2t.guiActor);
		}
		else {
			Log();
		}
	}

	public void Command_AskCanBypass(string actor, string item) {
		ShowTooltip(actor, item);
	}

	/// <summary>
	/// The hexes a stack that bypassed in hex along the hexside in hexSideDirection, travelling in
	/// bypassDirection, may enter next (MovingStack.GetDirectionOfLastBypassedHexSide and
	/// GetDirectionOfLastBypass): the hex across the hexside and the one at its far end.
	/// </summary>
	public static List<Hex> GetEnterableHexesFromBypass(WW2T ww2t, Hex hex, int hexSideDirection, int bypassDirection) {
		List<Hex> hexes = new List<Hex> { hex.GetAdjacentHex(hexSideDirection), hex.GetAdjacentHex(bypassDirection) };
		hexes.Remove(null);
		return hexes;
	}
}
