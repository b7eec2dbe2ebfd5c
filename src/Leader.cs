/*
 * A single-man leader counter that carries morale, a leadership modifier and the ability to
 * self-rally. It is built either from a capability entry or from explicit values; in the second
 * case broken morale equals morale. Elimination and breaking queue an event whenever llmcMode is
 * not None. Casualty reduction wounds the leader unless it comes from a casualty morale check, and
 * a leader that is already broken is eliminated if it breaks again.
 */
using UnityEngine;

public class Leader : SMC
{
    public string name;
    public int leadershipDRM;

    public Leader() : base() { }

    // player initiated creation
    public Leader(string nationality_, string owner_, SMCCapability cap, int locationID_)
    {
        setupCondition = SetupCondition.DEFAULT();
        nationality = nationality_;
        owner = owner_;
        morale = cap.morale;
        brokenMorale = cap.brokenMorale;
        leadershipDRM = cap.leadershipDRM;
        canSelfRally = true;
        locationID = locationID_;
    }

    public Leader(string nationality_, string owner_, int morale_, int leadershipDRM_, int locationID_, SetupCondition setupCondition_)
    {
        setupCondition = setupCondition_;
        nationality = nationality_;
        owner = owner_;
        morale = morale_;
        // This constructor has no separate broken morale, so the normal morale is used for both.
        brokenMorale = morale_;
        leadershipDRM = leadershipDRM_;
        canSelfRally = true;
        locationID = locationID_;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override void KillInAction()
    {
        // The event is queued before base.KillInAction removes the counter.
        if (ww2t.llmcMode != LLMCMode.None) {
            ww2t.scenario.QueueEvent(new WW2TLLMCEvent(WW2TEvent.NON_BLOCKING, "", this));
        };

        base.KillInAction();
    }

    public override Infantry CasualtyReduction(bool fromCasualtyMC = false)
    {
        // MoraleCheck passes true on its CR paths, so a leader there is eliminated instead of
        // wounded, and MoraleCheck gets null back.
        if (fromCasualtyMC) {
            vM.Log("Leader failed in Casualty MC, elminated instead # " + id);
            KillInAction();
            return null;
        } else {
            return this.Wound();
        }
    }

    public int GetLeadershipDRM()
    {
        // Being wounded is checked before being pinned, so a wounded, pinned leader gets
        // leadershipDRM + 1 rather than 0. For example, a wounded -1 leader gives 0.
        if (isWounded) return leadershipDRM + 1;
        if (isPinned) return 0;
        return leadershipDRM;
    }

    public override void Break()
    {
        // A second break eliminates the leader instead, and no break event is queued.
        if (isBroken) {
            vM.Log("Broken leader breaks again, eliminated instead # " + id);
            KillInAction();
        } else {
            if (ww2t.llmcMode != LLMCMode.None) {
                ww2t.scenario.QueueEvent(new WW2TLLTCEvent(WW2TEvent.NON_BLOCKING, "", this));
            }
            base.Break();
        }
    }
}
