using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The units and support weapons firing together in one attack. A leader-directed group is kept in
/// the scenario for the rest of the player turn, by the ids of its counters, so its leaders direct
/// no other group.
/// </summary>
public class FireGroup {
	private static string TOOLTIP_PINNED = "Pinned units cannot prep fire";
	private static string TOOLTIP_LOST_INHERENT_FIREPOWER = "This unit has lost its inherent firepower this turn";
	private static string TOOLTIP_NOT_ADJACENT = "A fire group must stand in one location or in adjacent locations";
	private static string TOOLTIP_LEADER_LOCATION = "A leader directs only the units and SW in his location";
	private static string TOOLTIP_LEADER_DIRECTED = "This leader already directed another fire group in this phase";

	public string phaseName;
	public List<int> leaderIDs;
	public List<int> unitIDs;
	public List<int> swIDs;
	public bool isDirectedByLeader;
	public bool isNewFireGroup;
	[XmlIgnore]
	public List<MMC> mmcs;
	[XmlIgnore]
	public List<Leader> leaders;
	[XmlIgnore]
	public List<SupportWeapon> sws;
	/// <summary>
	/// Infantry that fires a support weapon and so loses its inherent firepower.
	/// </summary>
	[XmlIgnore]
	public List<Infantry> infantryLosingInherentFirepower;
	[XmlIgnore]
	public DRM drm;

	private WW2T ww2t;

	public FireGroup() {
	}

	public FireGroup(WW2T ww2t_, string phaseName_) {
		ww2t = ww2t_;
		phaseName = phaseName_;
		leaderIDs = new List<int>();
		unitIDs = new List<int>();
		swIDs = new List<int>();
		mmcs = new List<MMC>();
		leaders = new List<Leader>();
		sws = new List<SupportWeapon>();
		infantryLosingInherentFirepower = new List<Infantry>();
		drm = new DRM();
	}

	/// <summary>
	/// Adds the weapon when it may join the group; otherwise clears canDo and sets the tooltip. A
	/// squad keeps its inherent firepower when it fires one weapon; a half squad or SMC firing
	/// one, or a squad firing a second, loses it. A demolition charge brings the modifiers of its
	/// carrier: CX +1, elite -1, captured +2.
	/// </summary>
	public void AddSupportWeapon(SupportWeapon sw, ref bool canDo, ref string tooltip, FireAttack fireAttack) {
		Infantry possessor = sw.isPossessedByInfantry;
		if (sw.Is(typeof(DemolitionCharge))) {
			DemolitionCharge dc = (DemolitionCharge)sw;
			if (dc.ownerWasCX) {
				drm.SetModifier(DRModifier.CX());
			}
			if (dc.ownerWasElite) {
				drm.SetModifier(new DRModifier("Elite", -1f));
			}
			if (dc.dcWasCaptured) {
				drm.SetModifier(new DRModifier("Captured", 2f));
			}
		}
		else {
			if (fireAttack.fireAttackType == FireAttackType.PrepFire && possessor.isPinned) {
				tooltip = TOOLTIP_PINNED;
				canDo = false;
				return;
			}
			fireAttack.CheckReach(sw.location, sw.range, ref canDo, ref tooltip);
			if (!canDo) {
				return;
			}
		}
		if (possessor != null && !infantryLosingInherentFirepower.Contains(possessor) && (!possessor.Is(typeof(Squad)) || sws.Exists(other => other.isPossessedByInfantry == possessor))) {
			infantryLosingInherentFirepower.Add(possessor);
		}
		sws.Add(sw);
		swIDs.Add(sw.id);
	}

	/// <summary>
	/// Adds the unit when it may join the group; otherwise clears canDo and sets the tooltip. The
	/// hint tells what the unit brings. A leader brings no firepower but directs the group.
	/// </summary>
	public void AddUnit(Unit unit, ref bool canDo, ref string tooltip, ref string hint, FireAttack fireAttack) {
		if (unit.Is(typeof(Dummy))) {
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_DUMMY;
			canDo = false;
		}
		// R 186 Infantry that is (was) Bunched or Pinned are not eligible to Prep Fire
		else if (fireAttack.fireAttackType == FireAttackType.PrepFire && unit.isPinned) {
			tooltip = TOOLTIP_PINNED;
			canDo = false;
		}
		else if (unit.Is(typeof(Leader))) {
			leaders.Add((Leader)unit);
			leaderIDs.Add(unit.id);
			hint += "Leader #" + unit.id + " directs ";
		}
		else if (((MMC)unit).hasLostInherentFirepower) {
			tooltip = TOOLTIP_LOST_INHERENT_FIREPOWER;
			canDo = false;
		}
		else {
			MMC mmc = (MMC)unit;
			// one firing its weapon without its inherent firepower needs no reach of its own
			if (!infantryLosingInherentFirepower.Contains(mmc)) {
				fireAttack.CheckReach(mmc.location, mmc.range, ref canDo, ref tooltip);
				hint += mmc.GetType().Name + " #" + mmc.id + " " + mmc.fp + " FP ";
			}
			if (canDo) {
				mmcs.Add(mmc);
				unitIDs.Add(mmc.id);
			}
		}
	}

	/// <summary>
	/// Tests the whole group: its counters stand in one location or in adjacent ones, and its
	/// leaders with all of them, the best leadership DRM directing the group; a leader directs
	/// one group a phase (the scenario keeps the groups of this phase). A group that no leader
	/// directs takes +1 when one of its units is CX (R 142).
	/// </summary>
	public void TestValidity(ref bool canDo, ref string tooltip, FireAttack fireAttack) {
		List<Location> locations = mmcs.ConvertAll(mmc => mmc.location);
		locations.AddRange(sws.ConvertAll(sw => sw.location));
		if (locations.Exists(l => l != locations[0]) && locations.Exists(l => !locations.Exists(other => other.IsADJACENT(l)))) {
			tooltip = TOOLTIP_NOT_ADJACENT;
			canDo = false;
			return;
		}
		if (leaders.Exists(leader => locations.Exists(l => l != leader.location))) {
			tooltip = TOOLTIP_LEADER_LOCATION;
			canDo = false;
			return;
		}
		isDirectedByLeader = leaders.Count > 0;
		if (isDirectedByLeader) {
			int leadership = leaders[0].GetLeadershipDRM();
			foreach (Leader leader in leaders) {
				leadership = System.Math.Min(leadership, leader.GetLeadershipDRM());
			}
			drm.SetModifier(DRModifier.LEADERSHIP(leadership));
			ww2t.scenario.fireGroups.RemoveAll(f => f.phaseName != phaseName);
			if (!ww2t.scenario.IsLeaderDirectingSameOrNewFireGroup(this)) {
				tooltip = TOOLTIP_LEADER_DIRECTED;
				canDo = false;
			}
		}
		else if (mmcs.Exists(mmc => mmc.isExhausted) || sws.Exists(sw => sw.isPossessedByInfantry != null && sw.isPossessedByInfantry.isExhausted)) {
			drm.SetModifier(DRModifier.CX());
		}
	}
}
