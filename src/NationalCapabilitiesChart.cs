using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The chart of each nationality's counters: the printed values of its squads, half squads,
/// leaders and support weapons, by class, type and variant. Type names are the counter classes'
/// names (typeof(Squad).ToString() ...). Read from the file FILE in the data folder, one counter a
/// line; an unknown counter throws KeyNotFoundException naming it.
/// </summary>
public class NationalCapabilitiesChart {
	public static string FILE = "nationalcapabilities.txt";

	private Dictionary<string, MMCCapability> mmcs = new Dictionary<string, MMCCapability>();
	private Dictionary<string, SMCCapability> smcs = new Dictionary<string, SMCCapability>();
	private Dictionary<string, SWCapability> sws = new Dictionary<string, SWCapability>();

	public NationalCapabilitiesChart() {
		foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, FILE))) {
			string[] w = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) {
				continue;
			}
			// MMC nationality type class variant fp range morale assaultFire sprayingFire elr brokenMorale smokeExponent bpv
			if (w[0] == "MMC") {
				MMCCapability c = new MMCCapability();
				c.clazz = w[3];
				c.variant = w[4];
				c.fp = F(w[5]);
				c.range = F(w[6]);
				c.morale = int.Parse(w[7]);
				c.assaultFire = w[8] == "1";
				c.sprayingFire = w[9] == "1";
				c.elr = F(w[10]);
				c.brokenMorale = int.Parse(w[11]);
				c.smokePlacementExponent = int.Parse(w[12]);
				c.bpv = int.Parse(w[13]);
				mmcs.Add(Key(w[1], w[2], w[3], w[4]), c);
			}
			// SMC nationality type morale leadershipDRM brokenMorale
			else if (w[0] == "SMC") {
				SMCCapability c = new SMCCapability();
				c.morale = int.Parse(w[3]);
				c.leadershipDRM = int.Parse(w[4]);
				c.brokenMorale = int.Parse(w[5]);
				smcs.Add(Key(w[1], w[2], c.morale.ToString(), c.leadershipDRM.ToString()), c);
			}
			// SW nationality type variant fp range rateOfFire repairNumber pp ppDismantled
			else if (w[0] == "SW") {
				SWCapability c = new SWCapability();
				c.fp = F(w[4]);
				c.range = F(w[5]);
				c.rateOfFire = int.Parse(w[6]);
				c.repairNumber = int.Parse(w[7]);
				c.pp = F(w[8]);
				c.ppDismantled = F(w[9]);
				sws.Add(Key(w[1], w[2], w[3]), c);
			}
		}
	}

	private static float F(string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	private static string Key(params string[] words) {
		return string.Join(" ", words);
	}

	public MMCCapability GetMMCCapability(string nationality, string clazz, string type, string variant) {
		return mmcs[Key(nationality, type, clazz, variant)];
	}

	/// <summary>
	/// The leadership DRM is read as a number, so "+1" and "1" are the same leader.
	/// </summary>
	public SMCCapability GetSMCCapability(string nationality, string type, string morale, string leadershipDRM) {
		return smcs[Key(nationality, type, int.Parse(morale).ToString(), int.Parse(leadershipDRM).ToString())];
	}

	public SWCapability GetSWCapability(string nationality, string type, string variant) {
		return sws[Key(nationality, type, variant)];
	}
}
