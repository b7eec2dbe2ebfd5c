/*
 * Runs the defensive fire phase, in which only the defender acts and only the defender can end the
 * phase. IsInitialized registers the phase's fire and support weapon rules with ww2t.
 * EndPhaseCommand marks the defender as done and calls EndPhase right away. EndPhase clears first
 * fire and final fire flags on units and support weapons, removes every covered arc, clears the
 * line of sight display and moves on.
 */
using UnityEngine;
public class DefensiveFirePhase : AbstractPhase
{
	public DefensiveFirePhase()
	{
		priority = 140;
	}
	
	public override void IsInitialized()
	{
		base.IsInitialized();
		
		rules.Add(new FinalFireRule(this));
		rules.Add(new ThrowDCRule(this));
		rules.Add(new DisassembleSWRule(this));
		rules.Add(new ReassembleSWRule(this));
		
		foreach(Rule rule in rules)
			ww2t.Add(rule);
	}
	
	public override void StartPhase()
	{
		ww2t.scenario.actor = ww2t.scenario.defender;
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		
		vM.Log("Defensive Fire Phase started");
	}
	
	public override void EndPhase()
	{
		foreach(Counter c in ww2t.scenario.counters)
		{
			if(c.Is(typeof(Unit)))
			{
				bool refresh = false;
				
				Unit unit = (Unit)c;
				
				// Both fire flags are cleared together, and the unit is refreshed only if either
				// was set.
				if(unit.hasFirstFired || unit.hasFinalFired)
				{
					unit.hasFirstFired = false;
					unit.hasFinalFired = false;
					refresh = true;
				}
				
				if(refresh)
					unit.Refresh();
			}
			else if(c.Is(typeof(SupportWeapon)))
			{
				SupportWeapon sw = (SupportWeapon)c;
				if(sw.hasFirstFired || sw.hasFinalFired)
				{
					sw.hasFirstFired = false;
					sw.hasFinalFired = false;
					sw.Refresh();
				}
				
				// Covered arcs are removed here whether or not the weapon is held or its holder is
				// pinned. This differs from the prep fire and movement phases, which keep the arc
				// of a pinned holder.
				if(sw.HasCoveredArc())
					sw.RemoveSWCoveredArc();
			}
		}
		
		vM.Display("ClearLineOfSights", null);
		vM.Log("Defensive Fire Phase ended");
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
			// The attacker can never end this phase. The defender can end it only once.
			if(actor == ww2t.scenario.attacker)
			{
				tooltipEndPhase = AbstractPhase.TOOLTIP_CANNOT_END_PHASE;
				canEndPhase = false;
			}
			else if(actor == ww2t.scenario.defender && ww2t.scenario.defenderHasEndedPhase)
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
			// Only the defender's flag is checked, because the attacker can never reach this
			// branch.
			if(ww2t.scenario.defenderHasEndedPhase)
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
		vM.Display("EnableScenarioDefensiveFireMenu", new System.Object[]{ww2t.guiActor});
		
		base.Refresh();
	}
}
