using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A support weapon counter (machine guns, flamethrower, demolition charge): it lies in a location
/// or is possessed by an infantry unit, which carries its portage points. Its printed values come
/// from the national capabilities chart.
/// </summary>
[XmlInclude(typeof(LightMachineGun))]
[XmlInclude(typeof(MediumMachineGun))]
[XmlInclude(typeof(HeavyMachineGun))]
[XmlInclude(typeof(Flamethrower))]
[XmlInclude(typeof(DemolitionCharge))]
public abstract class SupportWeapon : PlayerCounter {
	public float fp;
	public float range;
	public int rateOfFire;
	public int repairNumber;
	/// <summary>
	/// Portage points, assembled and dismantled.
	/// </summary>
	public float pp;
	public float ppDismantled;

	public bool isPossessed;
	/// <summary>
	/// Not serialized; found again from isPossessedByInfantryID in IsInitialized.
	/// </summary>
	[XmlIgnore]
	public Infantry isPossessedByInfantry;
	public int isPossessedByInfantryID = NONE;

	public bool hasMoved;
	public bool hasPrepFired;
	public bool hasFirstFired;
	public bool hasFinalFired;
	public bool isMalfunctioned;
	public bool isDismantled;
	public bool isDestroyed;
	public CoveredArc coveredArc;

	protected SupportWeapon() {
	}

	// player initiated creation
	protected SupportWeapon(string nationality_, string owner_, SWCapability cap, int locationID_) {
		setupCondition = SetupCondition.DEFAULT();
		nationality = nationality_;
		owner = owner_;
		fp = cap.fp;
		range = cap.range;
		rateOfFire = cap.rateOfFire;
		repairNumber = cap.repairNumber;
		pp = cap.pp;
		ppDismantled = cap.ppDismantled;
		locationID = locationID_;
	}

	/// <summary>
	/// A loaded weapon goes back to the infantry possessing it; Scenario.IsInitialized registers
	/// the units before the support weapons, so that infantry is already there.
	/// </summary>
	public override void IsInitialized() {
		base.IsInitialized();
		if (isPossessedByInfantryID != NONE) {
			isPossessedByInfantry = (Infantry)ww2t.scenario.GetCounterByID(isPossessedByInfantryID);
			isPossessedByInfantry.AddSupportWeapon(this);
		}
	}

	public float GetPP() {
		return isDismantled ? ppDismantled : pp;
	}

	public float GetFP() {
		return fp;
	}

	public float GetRange() {
		return range;
	}

	/// <summary>
	/// The infantry takes the weapon (it stays where it lies; callers move it) and its side plays it.
	/// </summary>
	public void RecoverByInfantry(Infantry infantry) {
		isPossessed = true;
		isPossessedByInfantry = infantry;
		isPossessedByInfantryID = infantry.id;
		owner = infantry.owner;
		infantry.AddSupportWeapon(this);
	}

	/// <summary>
	/// The possessing infantry lets the weapon go; it stays in its location.
	/// </summary>
	public void DropFromInfantry() {
		isPossessedByInfantry.RemoveSupportWeapon(this);
		isPossessed = false;
		isPossessedByInfantry = null;
		isPossessedByInfantryID = NONE;
	}

	/// <summary>
	/// Hands the weapon to the infantry, from the one possessing it if any.
	/// </summary>
	public void TransferFromInfantryToInfantry(Infantry infantry) {
		if (isPossessed) {
			DropFromInfantry();
		}
		RecoverByInfantry(infantry);
	}

	public void Repair() {
		isMalfunctioned = false;
		Refresh();
	}

	/// <summary>
	/// Removes the weapon from play, like a unit killed in action: it leaves its infantry, joins
	/// the scenario's destroyed weapons and leaves the selection and the map.
	/// </summary>
	public void Destroy() {
		isDestroyed = true;
		if (isPossessed) {
			DropFromInfantry();
		}
		ww2t.scenario.SupportWeaponDestroy(this);
		ww2t.selection.DeselectCounterOnRemove(this);
		ww2t.scenario.RemoveCounter(this);
	}

	/// <summary>
	/// Whether the weapon can add firepower to an attack.
	/// </summary>
	public bool HasFirepower() {
		return !isMalfunctioned && !isDismantled && !Is(typeof(DemolitionCharge));
	}

	public bool HasCoveredArc() {
		return coveredArc != null;
	}

	/// <summary>
	/// Gives the weapon a covered arc over the locations it attacked.
	/// </summary>
	public void SetSWCoveredArc(Dictionary<Location, FireAttackTargetLocation> attackedLocations) {
		coveredArc = new CoveredArc(location, attackedLocations.Keys);
		Refresh();
	}

	public void RemoveSWCoveredArc() {
		coveredArc = null;
		Refresh();
	}
}
