using System.Collections.Generic;

/// <summary>
/// One fire attack of a fire group on its target: set up from the selection, resolved on the
/// infantry fire table, and shown as an event.
/// </summary>
public class FireAttack {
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

	public FireAttack(WW2T ww2t_, FireAttackType fireAttackType_) {
		ww2t = ww2t_;
		fireAttackType = fireAttackType_;
		fireAttackTarget = new FireAttackTarget();
		breakdownSupportWeapons = new List<SupportWeapon>();
	}

	/// <summary>
	/// Leaves residual firepower of the given firepower column in the Location.
	/// </summary>
	public static void LeaveResidualFirepower(WW2T ww2t, int firepower, Location location) {
		throw new System.NotImplementedException();
	}

	public string GetFireAttackTooltip(FireGroup fireGroup) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Finds the targetSide's units in the selected Locations; on failure clears canDo and sets the
	/// tooltip.
	/// </summary>
	public void SetupAttackedUnitsAndLocations(string actor, string targetSide, ref bool canDo, ref string tooltip) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// First fire: the target is the moving stack in its last Location, narrowed by the hex vertex
	/// when it bypassed.
	/// </summary>
	public void SetupAttackedUnitsAndLocations(string actor, MovingStack movingStack, HexVertex hexVertex) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// A demolition charge attacks targetSide's units in the Location (only the moving stack's, when
	/// one is given).
	/// </summary>
	public void SetupAttackedUnitsInDCLocation(string actor, MovingStack movingStack, Location location, string targetSide, ref bool canDo, ref string tooltip) {
		throw new System.NotImplementedException();
	}

	public void DetermineTEM(FireGroup fireGroup) {
		throw new System.NotImplementedException();
	}

	public void Execute(FireGroup fireGroup) {
		throw new System.NotImplementedException();
	}

	public void ExecuteDC(FireGroup fireGroup, string actor, LLMCMode llmcMode) {
		throw new System.NotImplementedException();
	}

	public void CheckForMalfunctionedSupportWeapon(SupportWeapon sw) {
		throw new System.NotImplementedException();
	}

	public void RandomSelectMalfunctionedSupportWeapons() {
		throw new System.NotImplementedException();
	}

	public bool IsUnitToBeMarkedWithFireCounterDueToCowering(Infantry infantry) {
		throw new System.NotImplementedException();
	}

	public void ShowEvent(FireGroup fireGroup, string actor) {
		throw new System.NotImplementedException();
	}
}
