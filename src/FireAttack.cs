using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One fire attack of a fire group on its target: set up from the selection, resolved on the
/// infantry fire table, and shown as an event. Each firer must see every attacked location and
/// reach it within its long range (twice its normal range). It adds its firepower, halved beyond
/// its normal range, when pinned, and in advancing fire unless marked for opportunity (bounding)
/// fire; doubled at point blank range (the same or an adjacent hex; not a flamethrower). One DR is
/// rolled; each attacked location has its own final DR with the group's modifiers (leadership, CX,
/// those of a demolition charge), its TEM and the worst LOS hindrance. Doubles make the attack
/// cower one column to the left unless a leader directs it. A demolition charge attacks with its
/// own firepower, without hindrance.
/// </summary>
public class FireAttack {
	private static string TOOLTIP_SELECT_TARGET = "Select the location to fire at";
	private static string TOOLTIP_NO_TARGET = "There is no enemy unit in the target location";
	private static string TOOLTIP_NO_LOS = "The target is out of line of sight";
	private static string TOOLTIP_OUT_OF_RANGE = "The target is beyond long range (twice the normal range)";
	private static string[] NAMES = { "Prep Fire", "Defensive First Fire", "Final Fire", "Advancing Fire", "Placed DC", "Thrown DC" };

	public FireAttackType fireAttackType;
	public DiceRoll diceRoll;
	public FireAttackTarget fireAttackTarget;
	public bool subsequentFirstFireUsed;
	public bool finalProtectiveFireUsed;
	/// <summary>
	/// Support weapons that broke down in this attack.
	/// </summary>
	public List<SupportWeapon> breakdownSupportWeapons;

	private WW2T ww2t;
	/// <summary>
	/// The firing side, and what the event calls the attack.
	/// </summary>
	private string actor;
	private string title;
	private bool cowering;
	/// <summary>
	/// The weapons whose breakdown number the DR reached; one of them breaks down.
	/// </summary>
	private List<SupportWeapon> breakdownCandidates = new List<SupportWeapon>();

	public FireAttack(WW2T ww2t_, FireAttackType fireAttackType_) {
		ww2t = ww2t_;
		fireAttackType = fireAttackType_;
		fireAttackTarget = new FireAttackTarget();
		breakdownSupportWeapons = new List<SupportWeapon>();
		title = NAMES[(int)fireAttackType];
	}

	/// <summary>
	/// Leaves residual firepower in the Location: the column of half the firepower column, raising
	/// residual firepower already there.
	/// </summary>
	public static void LeaveResidualFirepower(WW2T ww2t, int firepower, Location location) {
		int residual = ww2t.scenarioPlayer.ift.GetColumn(firepower / 2f, 0);
		ResidualFirepower residualFirepower = location.GetResidualFirepower();
		if (residual == 0 || (residualFirepower != null && residualFirepower.firepower >= residual)) {
			return;
		}
		if (residualFirepower == null) {
			ww2t.scenario.AddCounter(new ResidualFirepower(location.id, residual));
		}
		else {
			residualFirepower.firepower = residual;
		}
		ww2t.game.vM.Log("Residual firepower " + residual + " left in Loc #" + location.id);
	}

	public string GetFireAttackTooltip(FireGroup fireGroup) {
		List<string> parts = new List<string>();
		foreach (FireAttackTargetLocation target in Targets()) {
			parts.Add(Number(target.firepower) + " FP (column " + ww2t.scenarioPlayer.ift.GetColumn(target.firepower, 0) + ") at Loc #" + target.location.id + ", " + Text(Modifiers(fireGroup, target)));
		}
		return title + ": " + string.Join("; ", parts);
	}

	/// <summary>
	/// Finds the targetSide's units in the selected Locations; on failure clears canDo and sets the
	/// tooltip.
	/// </summary>
	public void SetupAttackedUnitsAndLocations(string actor_, string targetSide, ref bool canDo, ref string tooltip) {
		actor = actor_;
		foreach (Location location in ww2t.selection.GetLocations(actor)) {
			if (location.GetUnits(targetSide).Count > 0) {
				AddTarget(location, location.GetUnits(targetSide));
			}
		}
		if (ww2t.selection.GetLocations(actor).Count == 0) {
			tooltip = TOOLTIP_SELECT_TARGET;
			canDo = false;
		}
		else if (fireAttackTarget.fireAttackTargetLocations.Count == 0) {
			tooltip = TOOLTIP_NO_TARGET;
			canDo = false;
		}
	}

	/// <summary>
	/// First fire: the target is the moving stack in its last Location. The hex vertex the defender
	/// may select on a bypass does not change it: LOS and range are traced to that Location.
	/// </summary>
	public void SetupAttackedUnitsAndLocations(string actor_, MovingStack movingStack, HexVertex hexVertex) {
		actor = actor_;
		AddTarget(movingStack.GetLastLocation(), new List<Unit>(movingStack.GetUnits()));
	}

	/// <summary>
	/// A demolition charge attacks targetSide's units in the Location (only the moving stack's, when
	/// one is given).
	/// </summary>
	public void SetupAttackedUnitsInDCLocation(string actor_, MovingStack movingStack, Location location, string targetSide, ref bool canDo, ref string tooltip) {
		actor = actor_;
		List<Unit> units = movingStack == null ? location.GetUnits(targetSide) : movingStack.GetUnits().FindAll(u => u.location == location && u.owner == targetSide);
		if (units.Count == 0) {
			tooltip = TOOLTIP_NO_TARGET;
			canDo = false;
		}
		else {
			AddTarget(location, units);
		}
	}

	/// <summary>
	/// Clears canDo and sets the tooltip when a firer in the Location with the normal range does
	/// not see every attacked Location or does not reach it within long range.
	/// </summary>
	public void CheckReach(Location from, float range, ref bool canDo, ref string tooltip) {
		foreach (Location to in fireAttackTarget.fireAttackTargetLocations.Keys) {
			if (!new LineOfSight(ww2t, from, to).hasLOS) {
				tooltip = TOOLTIP_NO_LOS;
				canDo = false;
				return;
			}
			if (from.hex.DistanceFrom(to.hex) > 2 * range) {
				tooltip = TOOLTIP_OUT_OF_RANGE;
				canDo = false;
				return;
			}
		}
	}

	/// <summary>
	/// Works out, for each attacked Location, its TEM, the worst hindrance and the firepower of the
	/// group against it.
	/// </summary>
	public void DetermineTEM(FireGroup fireGroup) {
		bool isDC = fireAttackType == FireAttackType.PlacedDC || fireAttackType == FireAttackType.ThrownDC;
		foreach (FireAttackTargetLocation target in Targets()) {
			target.tem = ww2t.terrainChart.GetTEM(target.location);
			target.hindrance = 0;
			target.firepower = 0;
			foreach (MMC mmc in fireGroup.mmcs) {
				if (!fireGroup.infantryLosingInherentFirepower.Contains(mmc)) {
					target.firepower += Firepower(mmc.fp, mmc.range, mmc, mmc.location, target, true);
				}
			}
			foreach (SupportWeapon sw in fireGroup.sws) {
				target.firepower += isDC ? sw.fp : Firepower(sw.fp, sw.range, sw.isPossessedByInfantry, sw.location, target, !sw.Is(typeof(Flamethrower)));
			}
		}
	}

	public void Execute(FireGroup fireGroup) {
		diceRoll = ww2t.dice.Roll(2);
		cowering = diceRoll.result[0] == diceRoll.result[1] && !fireGroup.isDirectedByLeader;
		Resolve(fireGroup, cowering ? 1 : 0, fireAttackType == FireAttackType.FirstFire ? LLMCMode.MovingStack : LLMCMode.Location);
		// The firers (and the holders of the weapons fired) may lose concealment by firing.
		List<Unit> firers = new List<Unit>(fireGroup.mmcs);
		firers.AddRange(fireGroup.leaders);
		foreach (SupportWeapon sw in fireGroup.sws) {
			if (!firers.Contains(sw.isPossessedByInfantry)) {
				firers.Add(sw.isPossessedByInfantry);
			}
		}
		ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
		concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(firers);
		concealmentCheck.RequestRevealEvent(firers, actor, ww2t.scenario.GetOtherSide(actor));
		WW2TSniperEvent.Probe(ww2t, actor, diceRoll.sum, fireGroup.mmcs.Count > 0 ? fireGroup.mmcs[0].location : fireGroup.sws[0].location);
	}

	/// <summary>
	/// A demolition charge goes off and the attack is shown; a DR at its breakdown number makes it
	/// a dud.
	/// </summary>
	public void ExecuteDC(FireGroup fireGroup, string actor, LLMCMode llmcMode) {
		if (Targets().Count == 0) {
			return;
		}
		diceRoll = ww2t.dice.Roll(2);
		if (diceRoll.sum >= ww2t.scenarioPlayer.ift.GetBreakdownNumber(fireGroup.sws[0])) {
			breakdownSupportWeapons.Add(fireGroup.sws[0]);
			foreach (FireAttackTargetLocation target in Targets()) {
				target.finalDR = diceRoll.sum;
				target.result = "dud";
			}
			ww2t.game.vM.Log("Demolition Charge # " + fireGroup.sws[0].id + " is a dud");
		}
		else {
			Resolve(fireGroup, 0, llmcMode);
		}
		WW2TSniperEvent.Probe(ww2t, actor, diceRoll.sum, fireGroup.sws[0].location);
		ShowEvent(fireGroup, actor);
	}

	/// <summary>
	/// Residual firepower attacks the moving stack that entered its Location, with the TEM.
	/// </summary>
	public void ExecuteResidualFirepower(float firepower) {
		FireGroup fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
		title = "Residual Firepower";
		foreach (FireAttackTargetLocation target in Targets()) {
			target.tem = ww2t.terrainChart.GetTEM(target.location);
			target.firepower = firepower;
		}
		diceRoll = ww2t.dice.Roll(2);
		Resolve(fireGroup, 0, LLMCMode.MovingStack);
		WW2TSniperEvent.Probe(ww2t, actor, diceRoll.sum, Targets()[0].location);
		ShowEvent(fireGroup, ww2t.scenario.defender);
	}

	/// <summary>
	/// Notes the weapon when the DR reached its breakdown number.
	/// </summary>
	public void CheckForMalfunctionedSupportWeapon(SupportWeapon sw) {
		if (diceRoll.sum >= ww2t.scenarioPlayer.ift.GetBreakdownNumber(sw)) {
			breakdownCandidates.Add(sw);
		}
	}

	/// <summary>
	/// One of the weapons that reached their breakdown number, picked at random, breaks down: a
	/// machine gun malfunctions, a flamethrower is eliminated.
	/// </summary>
	public void RandomSelectMalfunctionedSupportWeapons() {
		if (breakdownCandidates.Count == 0) {
			return;
		}
		SupportWeapon sw = breakdownCandidates[Random.Range(0, breakdownCandidates.Count)];
		breakdownSupportWeapons.Add(sw);
		if (ww2t.scenarioPlayer.ift.IsEliminatedOnBreakdown(sw)) {
			sw.Destroy();
			ww2t.game.vM.Log("Support Weapon # " + sw.id + " eliminated on its breakdown number");
		}
		else {
			sw.isMalfunctioned = true;
			sw.Refresh();
			ww2t.game.vM.Log("Support Weapon # " + sw.id + " malfunctions");
		}
	}

	/// <summary>
	/// A cowering attack marks its units (not SMC) as having fired, ending their rate of fire.
	/// </summary>
	public bool IsUnitToBeMarkedWithFireCounterDueToCowering(Infantry infantry) {
		return cowering && !infantry.Is(typeof(SMC));
	}

	/// <summary>
	/// Shows the attack on the event panel: the firers, the DR, and for each attacked location
	/// its firepower, column, modifiers, final DR, result and what it did to each unit.
	/// </summary>
	public void ShowEvent(FireGroup fireGroup, string actor) {
		ViewEvent viewEvent = new ViewEvent();
		viewEvent.AddLine();
		viewEvent.AddValue(title, Color.black);
		viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
		List<string> firers = fireGroup.mmcs.ConvertAll<string>(Name);
		firers.AddRange(fireGroup.sws.ConvertAll<string>(Name));
		firers.AddRange(fireGroup.leaders.ConvertAll(leader => Name(leader) + " directing"));
		viewEvent.AddLine();
		viewEvent.AddValue(firers.Count > 0 ? "Firing " + string.Join(", ", firers) : "Residual firepower");
		viewEvent.AddLine();
		viewEvent.AddValue("DR " + diceRoll.result[0] + "+" + diceRoll.result[1] + " = " + diceRoll.sum + (cowering ? ", cowers one column" : ""));
		foreach (FireAttackTargetLocation target in Targets()) {
			viewEvent.AddLocation(target.location);
			viewEvent.AddLine();
			viewEvent.AddValue("Loc #" + target.location.id + ": " + Number(target.firepower) + " FP, column " + target.column + ", " + Text(Modifiers(fireGroup, target)));
			viewEvent.AddLine();
			viewEvent.AddValue("Final DR " + target.finalDR + ": " + target.result, Color.red);
			foreach (string effect in target.effects) {
				viewEvent.AddLine();
				viewEvent.AddValue(effect);
			}
		}
		foreach (SupportWeapon sw in breakdownSupportWeapons) {
			viewEvent.AddLine();
			viewEvent.AddValue(Name(sw) + (sw.isDestroyed ? " eliminated" : sw.isMalfunctioned ? " malfunctions" : " breaks down"), Color.red);
		}
		ww2t.game.vM.Display("ShowEvent", viewEvent);
	}

	private List<FireAttackTargetLocation> Targets() {
		return new List<FireAttackTargetLocation>(fireAttackTarget.fireAttackTargetLocations.Values);
	}

	private void AddTarget(Location location, List<Unit> units) {
		fireAttackTarget.fireAttackTargetLocations.Add(location, new FireAttackTargetLocation(location, units));
	}

	/// <summary>
	/// The firepower of one firer against the target, noting the hindrance of its LOS.
	/// </summary>
	private float Firepower(float fp, float range, Infantry firer, Location from, FireAttackTargetLocation target, bool pointBlank) {
		int distance = from.hex.DistanceFrom(target.location.hex);
		target.hindrance = Mathf.Max(target.hindrance, new LineOfSight(ww2t, from, target.location).hindranceDRM);
		if (distance > range) {
			fp /= 2;
		}
		else if (pointBlank && distance <= 1) {
			fp *= 2;
		}
		if (firer.isPinned) {
			fp /= 2;
		}
		if (fireAttackType == FireAttackType.AdvancingFire && !firer.isBoundingFire) {
			fp /= 2;
		}
		return fp;
	}

	private DRM Modifiers(FireGroup fireGroup, FireAttackTargetLocation target) {
		DRM drm = new DRM();
		foreach (DRModifier modifier in fireGroup.drm.modifiers) {
			drm.SetModifier(modifier);
		}
		drm.SetModifier(new DRModifier("TEM", target.tem));
		if (target.hindrance > 0) {
			drm.SetModifier(new DRModifier("Hindrance", target.hindrance));
		}
		return drm;
	}

	/// <summary>
	/// Rolls the result on each attacked Location and applies it; a leader lost in it checks the
	/// units the leader loss mode names.
	/// </summary>
	private void Resolve(FireGroup fireGroup, int shift, LLMCMode llmcMode) {
		ww2t.llmcMode = llmcMode;
		foreach (FireAttackTargetLocation target in Targets()) {
			target.drm = Modifiers(fireGroup, target);
			target.column = ww2t.scenarioPlayer.ift.GetColumn(target.firepower, shift);
			target.finalDR = diceRoll.sum + (int)target.drm.result;
			target.result = ww2t.scenarioPlayer.ift.GetResult(target.column, target.finalDR);
			ww2t.game.vM.Log(title + " on Loc #" + target.location.id + ": " + Number(target.firepower) + " FP column " + target.column + ", DR " + diceRoll.sum + ", final DR " + target.finalDR + ": " + target.result);
			Apply(target);
		}
	}

	/// <summary>
	/// Applies the result to the Location's attacked units (a dummy hit by any result is removed)
	/// and collects those left; any result costs them their concealment.
	/// </summary>
	private void Apply(FireAttackTargetLocation target) {
		string result = target.result;
		List<Unit> before = target.location.GetUnits(target.units[0].owner);
		List<Unit> units = new List<Unit>(target.units);
		if (result != "-") {
			foreach (Unit dummy in units.FindAll(u => u.Is(typeof(Dummy)))) {
				dummy.KillInAction();
				target.effects.Add(Name(dummy) + " removed");
				units.Remove(dummy);
			}
		}
		if (result.EndsWith("KIA")) {
			for (int n = int.Parse(result.Substring(0, result.Length - 3)); n > 0 && units.Count > 0; n--) {
				Unit unit = RandomSelect(units);
				units.Remove(unit);
				unit.KillInAction();
				target.effects.Add(Name(unit) + " eliminated");
			}
			foreach (Unit unit in units) {
				if (unit.isBroken) {
					target.effects.Add(Reduced(unit, unit.CasualtyReduction(false)));
				}
				else {
					unit.Break();
					target.effects.Add(Name(unit) + " broken");
				}
			}
		}
		else if (result.StartsWith("K/") && units.Count > 0) {
			Unit unit = RandomSelect(units);
			target.effects.Add(Reduced(unit, unit.CasualtyReduction(false)));
			target.effects.AddRange(new MoraleCheck(Survivors(target, before), int.Parse(result.Substring(2)), true).results);
		}
		else if (result.EndsWith("MC")) {
			target.effects.AddRange(new MoraleCheck(units, result == "NMC" ? 0 : int.Parse(result.Substring(0, result.Length - 2)), true).results);
		}
		else if (result == "PTC") {
			target.effects.AddRange(new PinTaskCheck(units, 0, true).results);
		}
		foreach (Unit unit in Survivors(target, before)) {
			if (result != "-" && unit.IsConcealed()) {
				unit.Unconceal();
				unit.Refresh();
			}
			fireAttackTarget.resultingUnits.Add(unit);
		}
	}

	/// <summary>
	/// The attacked units still in play, with the units a casualty reduction put in their place.
	/// </summary>
	private List<Unit> Survivors(FireAttackTargetLocation target, List<Unit> before) {
		List<Unit> survivors = target.units.FindAll(u => !u.isRemoved);
		survivors.AddRange(target.location.GetUnits(target.units[0].owner).FindAll(u => !before.Contains(u)));
		return survivors;
	}

	/// <summary>
	/// Random selection of one unit: the highest dr, rolled again among those tied.
	/// </summary>
	private Unit RandomSelect(List<Unit> units) {
		List<Unit> selected = ww2t.dice.RandomSelectUnits(units);
		while (selected.Count > 1) {
			selected = ww2t.dice.RandomSelectUnits(selected);
		}
		return selected[0];
	}

	private static string Reduced(Unit unit, Infantry reduced) {
		return Name(unit) + (reduced == null ? " eliminated" : reduced == unit ? " wounded" : " reduced to " + Name(reduced));
	}

	private static string Name(PlayerCounter pc) {
		return pc.GetType().Name + " #" + pc.id;
	}

	private static string Number(float f) {
		return f.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The modifiers and their total: "Leadership -1, TEM +2 = +1".
	/// </summary>
	private static string Text(DRM drm) {
		List<string> parts = drm.modifiers.ConvertAll(m => m.name + " " + Signed(m.value));
		return "DRM " + string.Join(", ", parts) + " = " + Signed(drm.result);
	}

	private static string Signed(float value) {
		return (value < 0 ? "" : "+") + Number(value);
	}
}
