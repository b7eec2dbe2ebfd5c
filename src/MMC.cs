/*
 * Base type for Squad and HalfSquad. It holds the multi-man combat profile and the MF bonuses
 * granted by leaders, which are cleared when a move ends. It also lets a unit in good order take
 * control of a location as it enters.
 */
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof(HalfSquad))]
[XmlInclude(typeof(Squad))]
public class MMC : Infantry
{
    public static string CLAZZ_ELITE = "E";

    public string clazz;
    public string variant;
    public float fp;
    public float range;
    public bool assaultFire;
    public bool sprayingFire;
    public float elr;
    public int smokePlacementExponent;
    public bool hasPlacedSmoke;

    // MF granted by Leader are NOT taken out of mfRoadBonus, and when they need to be given all mfRoadBonus is returned
    public float mfLeaderBonus;
    public float mfLeaderPPBonus;
    public float mfLeaderBonusSaved;
    public float mfLeaderPPBonusSaved;

    public int bpv;

    public MMC() : base() { }

    public override void EndMove()
    {
        base.EndMove();
        // All four leader bonus values are zeroed after the base EndMove, so no leader MF carries
        // into the next move.
        mfLeaderBonus = 0;
        mfLeaderPPBonus = 0;
        mfLeaderBonusSaved = 0;
        mfLeaderPPBonusSaved = 0;
    }

    public override void KillInAction()
    {
        base.KillInAction();
    }

    public override void SetLocation(Location location_)
    {
        // first overtaker gets control, if not controlled
        if (IsInGoodOrder() && !location_.ContainsEnemyUnit(ww2t.scenario.GetOtherSide(owner))) {
            // Control is set before base.SetLocation updates the position. A broken unit, or one
            // in melee, never takes control here.
            location_.SetControl(owner, false);
        }
        base.SetLocation(location_);
    }

    public void PlaceSmokeGrenade(float mf, Location targetLocation)
    {
        // Uses the normal Infantry move, so MF is spent, history is recorded and carried weapons
        // follow. The only extra effect is the smoke flag.
        base.Move(mf, targetLocation);
        hasPlacedSmoke = true;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }
}
