/*
 * Runs the prep fire phase, in which only the attacker acts and ends the phase. IsInitialized
 * registers the phase's fire, charge, mop-up and support weapon rules with ww2t. EndPhaseCommand
 * marks the attacker as done and calls EndPhase. EndPhase removes covered arcs except those of
 * weapons held by pinned infantry, clears the buildings recorded as mopped up, clears the line of
 * sight display and moves to the next phase.
 */
using UnityEngine;
public class PrepFirePhase : AbstractPhase
{
	public PrepFirePhase()
	{
		priority = 160;
	}
	
	public override void IsInitialized()
	{
		base.IsInitialized();
		
		rules.Add(new PrepFireRule(this));
		rules.Add(new OpportunityFireRule(this));
		rules.Add(new ThrowDCRule(this));
		rules.Add(new MopUpRule(this));
		rules.Add(new DisassembleSWRule(this));
		rules.Add(new ReassembleSWRule(this));
		
		foreach(Rule rule in rules)
			ww2t.Add(rule);
	}
	
	public override void StartPhase()
	{
		ww2t.scenario.actor = ww2t.scenario.attacker;
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		
		vM.Log("Prep Fire Phase started");
	}
	
	public override void EndPhase()
	{
		foreach(Counter c in ww2t.scenario.counters)
		{
			if(c.Is(typeof(SupportWeapon)))
			{
				SupportWeapon sw = (SupportWeapon)c;
				
				if(sw.HasCoveredArc())
				{
					if(sw.isPossessed)
					{
						// A weapon held by pinned infantry keeps its covered arc. Weapons nobody
						// holds always lose theirs.
						if(!sw.isPossessedByInfantry.isPinned)
							sw.RemoveSWCoveredArc();
					}
					else
						sw.RemoveSWCoveredArc();
				}
			}
		}
		// Clearing buildingsMoppedUp lets buildings be mopped up again in a later prep fire phase.
		ww2t.scenario.buildingsMoppedUp.Clear();
		vM.Display("ClearLineOfSights", null);
		vM.Log("Prep Fire Phase ended");
		ww2t.scenarioPlayer.NextPhase();
	}
	
	public override void Test_UI(string actor)
	{
		base.Test_UI(actor);
		if(actor == ww2t.guiActor)
		{
			foreach(Rule rule in rules)
				rule.Test_UI(actor);
		}
	}
	
	public override bool TestCanEndPhase(string actor)
	{
		canEndPhase = base.TestCanEndPhase(actor);
		if(canEndPhase)
		{
			// The defender can never end this phase. The attacker can end it only once.
			if(actor == ww2t.scenario.defender)
			{
				tooltipEndPhase = Tooltip.TOOLTIP_ACTIVE_PLAYER;
				canEndPhase = false;
			}
			else if(actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase)
			{
				tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
				canEndPhase = false;
			}
		}
		
		return canEndPhase;
	}
	
	public override void EndPhaseCommand(string actor)
	{
		if(TestCanEndPhase(actor))
		{
			if(actor == ww2t.scenario.attacker)
				ww2t.scenario.attackerHasEndedPhase = true;
			else
				ww2t.scenario.defenderHasEndedPhase = true;
			vM.Log("Phase ended for player " + actor);
			vM.Display("DisableButton", new System.Object[]{"End Phase"});
			if(ww2t.scenario.attackerHasEndedPhase)
			{
				EndPhase();
			}
			else
				Test_UI(ww2t.guiActor);
		}
		else
		{
			vM.Log(tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}
	
	public override void Refresh()
	{
		vM.Display("EnableScenarioPrepFireMenu", new System.Object[]{ww2t.guiActor});
		
		base.Refresh();
	}
}
