using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The units and support weapons firing together in one attack. A leader-directed group is kept in
/// the scenario for the rest of the player turn, by the ids of its counters, so its leaders direct
/// no other group.
/// </summary>
public class FireGroup {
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
	/// Adds the weapon when it may join the group; otherwise clears canDo and sets the tooltip.
	/// </summary>
	public void AddSupportWeapon(SupportWeapon sw, ref bool canDo, ref string tooltip, FireAttack fireAttack) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Adds the unit when it may join the group; otherwise clears canDo and sets the tooltip. The
	/// hint tells what the unit brings.
	/// </summary>
	public void AddUnit(Unit unit, ref bool canDo, ref string tooltip, ref string hint, FireAttack fireAttack) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Tests the whole group, including leader direction against the scenario's kept groups.
	/// </summary>
	public void TestValidity(ref bool canDo, ref string tooltip, FireAttack fireAttack) {
		throw new System.NotImplementedException();
	}
}
