/*
 * Handles the rout move of broken Infantry. It marks which broken units can or must rout, finds
 * the nearest rout targets and their cheapest paths, and checks that the selected hex is the first
 * step along one of those paths. Test_UI and Command_Rout start a thread that sends TestCanRout
 * through UnityThreadHelper.Dispatcher and waits for it, then dispatches the UI update or
 * RoutInternal. TestCanRout fills routingUnits, originLocationRout, location and mfCost, which
 * RoutInternal reads. The flags, routing units and target search are each computed at most once
 * per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityThreading;

public class RoutRule : AbstractPhaseRule {
	/// <summary>
	/// Rout destinations the search accepted. Their hexes stay flagged isTarget until ClearPaths
	/// resets them.
	/// </summary>
	public List<Location> targetLocations;
	/// <summary>
	/// The cheapest path for each target location id, running from originLocationRout to the
	/// target, both included.
	/// </summary>
	public Dictionary<int, List<Location>> paths;
	public int pathStep;
	public float lowestMF;
	public Location originLocationRout;
	public List<Unit> routingUnits;
	/// <summary>
	/// Locations refused by CanEnterLocation; the path search skips them.
	/// </summary>
	private List<Location> nonEnterableLocations;

	// Temps for performance
	private float mfCost;
	private float terrainEntranceCost;
	private Location location;

	private LowCrawlRule lowCrawlRule;

	/// <summary>
	/// These start at 0, so each cached step runs on its first call in any frame after frame 0.
	/// </summary>
	private int lastFrameTestedCanOrMustRoutUnits;
	private int lastFrameTestedLocations;
	private int lastFrameTestedRoutingUnits;
	private bool routingUnitsCanDo;
	private string routingUnitsTooltip;

	public RoutRule (Phase phase_, LowCrawlRule lowCrawlRule_) : base (phase_)
	{
		priority = 122;
		lowCrawlRule = lowCrawlRule_;
		lowCrawlRule.SetRoutRule(this);
		lastFrameTestedCanOrMustRoutUnits = 0;
		lastFrameTestedLocations = 0;
		lastFrameTestedRoutingUnits = 0;
	}

	public override void IsInitialized(){
		base.IsInitialized();
	}

	public override bool Test_UI(string actor){
		// The real test runs on the spawned thread, so Test_UI always returns false and the button
		// state is set later.
		UnityThreadHelper.CreateThread(() => {
			TestCanRoutInternal_UI(actor);
		});
		return false;
	}

	private bool TestCanRoutInternal_UI(string actor){
		Task<bool> canRout = UnityThreadHelper.Dispatcher.Dispatch<bool>(() => {
			return TestCanRout(actor);
		}); 
		// The background thread blocks here until the dispatched test returns its result.
		bool result = canRout.Wait();
		if(result){
			UnityThreadHelper.Dispatcher.Dispatch(() => {
				vM.Display("EnableButton", new object[]{"Rout"});
				tooltip = "Rout Unit";
			}); 
		}
		else {
			UnityThreadHelper.Dispatcher.Dispatch(() => {
				vM.Display("DisableButton", new object[]{"Rout"});
			}); 
		}

		return result;
	}
	private bool TestCanRout(string actor){
		// The flags are refreshed first so that the selection checks below see this frame's
		// canRout and mustRout values.
		SetupUnitsCanOrMustRout();
		// canRout &&mustRout & broken  (&& pinned for failed or none self-rally = !canRally for broken)

		canDo = base.Test(actor);
		if(canDo && ww2t.selection.GetUnits(actor, actor).Count == 0){
			tooltip  = Tooltip.TOOLTIP_ROUT_SELECT_UNIT;
			canDo = false;
		}

		if(canDo){
			SetupRoutingUnits(actor, ref canDo, ref tooltip);
			if(canDo && routingUnits.Count == 0){
				tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT;
				canDo = false;
			}
		}

		if(canDo){
			lowestMF = 100;
			// Only the first routing unit drives the target search, the enterability check and the
			// MF check. All routing units share one location.
			DetermineTargetLocations(routingUnits[0]);
			if(targetLocations.Count == 0){
				tooltip = Tooltip.TOOLTIP_ROUT_NO_ROUT_PATH;
				canDo = false;
			}
		}

		if(canDo && ww2t.selection.GetLocations(actor).Count != 1){
			tooltip = Tooltip.TOOLTIP_ROUT_SELECT_HEX;
			canDo = false;
		}

		if(canDo){
			location = ww2t.selection.GetLocations(actor)[0];
			if(!location.IsADJACENT(originLocationRout)){
				tooltip = Tooltip.TOOLTIP_ROUT_NOT_ADJACENT;
				canDo = false;
			}
		}

		if(canDo && !CanEnterLocation(routingUnits[0], location)){
			tooltip = Tooltip.TOOLTIP_ROUT_CLOSER_TO_ENEMY;
			canDo = false;
		}

		if(canDo){
			mfCost =  ww2t.terrainChart.GetMF(routingUnits[0].location, location);
			// mfCost is kept in a field because RoutInternal passes it on to the rout event.
			if(routingUnits[0].mf < mfCost){
				tooltip = Tooltip.TOOLTIP_ROUT_NOT_ENOUGH_MF;
				canDo = false;
			}
		}

		if(canDo){
			bool inPath = false;
			// The selected hex is compared with the first step of each path. It must cost the same
			// MF as that step, and for longer paths it must be adjacent to the second step;
			// otherwise it must be that step. For example, with path [origin, A, B], a hex X
			// costing the same as A and adjacent to B is accepted.
			pathStep = 1;
			foreach(KeyValuePair<int, List<Location>> pair in paths){
				Location locationInPath = pair.Value[pathStep];
				float pathMF = ww2t.terrainChart.GetMF(pair.Value[pathStep-1], locationInPath);
				if(mfCost == pathMF){
					if(pair.Value.Count > pathStep+1){
						if(location.IsADJACENT(pair.Value[pathStep+1])){
							inPath = true;
							break;
						}
					}
					else if(location == locationInPath){
						inPath = true;
						break;
					}
				}
			}
			if(!inPath){
				tooltip = Tooltip.TOOLTIP_ROUT_SELECT_VALID_HEX_IN_PATH;
				canDo = false;
			}
		}

		return canDo;
	}

	public void Command_Rout(string actor){
		UnityThreadHelper.CreateThread(() => { 
			RoutThreaded(actor);
		});
	}

	private void RoutThreaded(string actor){
		Task<bool> canRout = UnityThreadHelper.Dispatcher.Dispatch<bool>(() => {
			return TestCanRout(actor);
		}); 
		if (canRout.Wait()){ 
			UnityThreadHelper.Dispatcher.Dispatch(() => {
				RoutInternal(actor);
			});
		}
		else{
			UnityThreadHelper.Dispatcher.Dispatch(() => { 
				Log();
			});
		}
	}

	private void RoutInternal(string actor){
		foreach(Unit unitToRout in routingUnits){
			if(unitToRout.Is(typeof(Infantry))){
				Infantry theRoutingInfantry = (Infantry) unitToRout;
				// Infantry whose GetPPMFMalus is positive gives up its weapons. A single weapon is
				// dropped at once, while several are left to a blocking abandon event.
				if(theRoutingInfantry.GetPPMFMalus()>0){
					if(theRoutingInfantry.supportWeapons.Count > 1){
						// can't all drop at once, should not happen as "canRout" and "mustRout" doesn't allow for rout with IPC < 0, check only
						ww2t.scenario.QueueEvent(new WW2TAbandonSWEvent(WW2TEvent.BLOCKING, actor, theRoutingInfantry));
					}
					else if (theRoutingInfantry.supportWeapons.Count == 1) {
						SupportWeapon sw = theRoutingInfantry.supportWeapons[0];
						sw.DropFromInfantry();
						vM.Log("Infantry #" + theRoutingInfantry.id + " abandones SW # "  + sw.id + " due to lack of IPC");
					}
				}
			}
		}
		// The rout event is non-blocking, so the phase is retested for the GUI actor right after
		// it is queued.
		ww2t.scenario.QueueEvent(new WW2TRoutEvent(WW2TEvent.NON_BLOCKING, actor, originLocationRout, location, routingUnits, mfCost, false));
		phase.Test_UI(ww2t.guiActor);
	}

	public void SetupRoutingUnits(string actor, ref bool canDoRef, ref string tooltipRef){
		// Recomputed once per frame. A later call in the same frame returns the cached canDo and
		// tooltip and keeps routingUnits as built.
		if(UnityEngine.Time.frameCount > lastFrameTestedRoutingUnits){
			routingUnits = new List<Unit>();
			originLocationRout = null;
			foreach(Unit unit in ww2t.selection.GetUnits(actor, actor)){
				// Each selected unit must be allowed or forced to rout, unpinned, have fewer than
				// 6 MF spent, and share the first unit's location. The first failure stops the
				// loop and leaves routingUnits partly filled.
				if(!unit.mustRout && !unit.canRout){
					tooltipRef = Tooltip.TOOLTIP_ROUT_SELECT_UNITS_TO_ROUT;
					canDoRef = false;
					break;
				}
				if(unit.isPinned){
					tooltipRef = Tooltip.TOOLTIP_ROUT_IS_PINNED;
					canDoRef = false;
					break;
				}
				if(unit.mfSpent >= 6){
					tooltipRef = Tooltip.TOOLTIP_ROUT_MF_SPENT;
					canDoRef = false;
					break;
				}
				if(originLocationRout == null){
					originLocationRout = unit.location;
				}
				else if(originLocationRout != unit.location){
					tooltipRef = Tooltip.TOOLTIP_ROUT_SELECT_UNITS_FROM_ONE_LOCATION;
					canDoRef = false;
					break;
				}
				routingUnits.Add (unit);
			}
			routingUnitsCanDo = canDoRef;
			routingUnitsTooltip = tooltipRef;
			lastFrameTestedRoutingUnits = UnityEngine.Time.frameCount;
		}
		else{
			canDoRef = routingUnitsCanDo;
			tooltipRef = routingUnitsTooltip;
		}
	}

	public void SetupUnitsCanOrMustRout(){
		if(UnityEngine.Time.frameCount > lastFrameTestedCanOrMustRoutUnits){
			// Both sides are processed, each checked against the other as the interdicting side.
			SetupUnitsCanOrMustRout(ww2t.scenario.attacker, ww2t.scenario.defender);
			SetupUnitsCanOrMustRout(ww2t.scenario.defender, ww2t.scenario.attacker);
			lastFrameTestedCanOrMustRoutUnits = UnityEngine.Time.frameCount;
		}
	}

	private void SetupUnitsCanOrMustRout(string routingOwner, string interdictingOwner){
		foreach(Unit unit in  ww2t.scenario.GetUnits(routingOwner)){
			if(unit.Is(typeof(Infantry))){
				Infantry infantry = (Infantry) unit;
				// Only broken Infantry is updated, and its flags are reset first so they are
				// worked out fresh each time.
				if(infantry.isBroken){
					infantry.mustRout = false;
					infantry.canRout = false;
					// Precedence runs as follows. An adjacent known unbroken enemy Infantry forces
					// a rout. Failing that, in open ground, a known enemy in LOS within normal
					// range forces a rout unless the unit low-crawled. Failing that, the unit may
					// rout if it has not low-crawled, is unpinned, and either has desperation
					// morale or has already spent MF.
					if(IsADJACENTToArmedKnownUnbrokenEnemy(unit, interdictingOwner)){
						infantry.mustRout = true;
					}
					bool inLOSAndNormalRange = false;
					if(!infantry.mustRout && infantry.hex.IsOpenGroundForMovement() ){ // start adjacent to enemy and then pinned exception
						inLOSAndNormalRange = IsInLOSNormalRangeOfKnownEnemy(unit, interdictingOwner);
						if(inLOSAndNormalRange && !infantry.hasLowCrawled){
							infantry.mustRout = true;
						}
					}
					if(!infantry.mustRout && !infantry.hasLowCrawled){
						if(infantry.isDesperationMorale || infantry.mfSpent > 0){
							if(!infantry.isPinned){
								infantry.canRout = true;
							}
						}
					}
					if(infantry.canRout || infantry.mustRout){
						// MF is reset only before any has been spent: to 6, or to 3 for a wounded
						// SMC.
						if(infantry.mfSpent == 0){
							infantry.mf = 6;
							if(infantry.Is(typeof(SMC))){
								SMC smc = (SMC) infantry;
								if(smc.isWounded){
									smc.mf = 3;
								}
							}
						}
					}
					infantry.Refresh();
				}
			}
		}
		ww2t.inspection.Refresh();
	}




	private bool IsInLOSNormalRangeOfKnownEnemy(Unit unit, string enemySide){
		bool enemyInLOSInNormalRange = false;
		foreach(Unit enemy in ww2t.scenario.GetListOfUnitsInLOSOf(unit)){
			if(enemy.IsKnownEnemy() && enemy.Is(typeof(Infantry))){
				Infantry enemyInfantry = (Infantry) enemy;
				// The range starts at the MMC's range, or 0 for other Infantry, and rises to the
				// longest functioning weapon range. For example, an MMC with range 4 holding a
				// weapon of range 6 reaches units 6 hexes away.
				float normalRange = 0;
				if(enemyInfantry.Is(typeof(MMC))){
					MMC enemyMMC = (MMC) enemyInfantry;
					normalRange = enemyMMC.range;
				}
				foreach(SupportWeapon sw in enemyInfantry.GetFunctioningSupportWeapons()){
					if(sw.GetRange() > normalRange ){
						normalRange = sw.GetRange();
					}
				}
				// The enemy counts when the unit lies within its own range or its best
				// functioning weapon range.
				if(enemy.hex.DistanceFrom(unit.hex) <= normalRange){
					enemyInLOSInNormalRange = true;
				}
			}
		}
		return enemyInLOSInNormalRange;
	}

	private bool IsADJACENTToArmedKnownUnbrokenEnemy(Unit unit, string enemySide){
		bool enemyIsADJACENT = false;
		foreach(Unit enemy in ww2t.scenario.GetUnits(enemySide)){
			// Any onboard, known, unbroken enemy Infantry in an adjacent location sets the result;
			// the loop does not stop early.
			if(enemy.IsOnboard() && enemy.location.IsADJACENT(unit.location) && enemy.IsKnownEnemy() && enemy.Is(typeof(Infantry))){
				Infantry enemyInfantry = (Infantry) enemy;
				if(!enemyInfantry.isBroken){
					enemyIsADJACENT = true;
				}
			}
		}
		return enemyIsADJACENT;
	}

	public void DetermineTargetLocations(Unit u){
		// Searches outward from the origin hex in rings of up to six. A ring keeps center
		// locations that u can enter and that are adjacent to a location kept in the previous
		// ring. Building and Wood locations become targets, and the search stops at the first ring
		// that produces any target.
		if(UnityEngine.Time.frameCount > lastFrameTestedLocations){
			nonEnterableLocations = new List<Location>();
			paths = new Dictionary<int, List<Location>>();
			lowestMF = 100;
			ClearPaths();
			Dictionary<int, List<Location>> locationsInRings = new Dictionary<int, List<Location>>();
			locationsInRings.Add(0, new List<Location>());
			locationsInRings[0].Add(originLocationRout);
			for(int ring=1; ring<=6; ring++){
				locationsInRings.Add(ring, new List<Location>());
				List<HexCubeCoord> hexesInRingCoords = HexCubeCoord.RING(originLocationRout.hex.cubeCoord, ring);
				foreach(HexCubeCoord hexInRingCoord in hexesInRingCoords){
					Hex hexInRing = ww2t.map.GetHexByCubeCoord(hexInRingCoord);
					if(hexInRing != null && !hexInRing.GetTerrain().Is(typeof(Offboard))){
						foreach(Location locationInVisited in locationsInRings[ring-1]){
							if(hexInRing.IsAdjacent(locationInVisited.hex)){
								foreach(Location locationInHexInRing in hexInRing.locations){
									if(locationInHexInRing.type == Location.TYPE_CENTER && locationInHexInRing.IsADJACENT(locationInVisited)){
										if(CanEnterLocation(u, locationInHexInRing)){
											locationsInRings[ring].Add(locationInHexInRing);
											if(locationInHexInRing.terrain.Is(typeof(Building)) ||locationInHexInRing.terrain.Is(typeof(Wood)) ){
												// Targets
												AddTargetLocation(locationInHexInRing);
											}
										}
									}
								}
							}
						}
					}
				}
				// Stairwell locations above or below the origin are reached in the first ring and
				// count as targets when they can be entered.
				if(ring == 1){
					if(originLocationRout.HasStairwellUp()){
						Location locationUp = originLocationRout.GetStairwellUpLocation();
						if(CanEnterLocation(u, locationUp)){
							locationsInRings[ring].Add(locationUp);
							AddTargetLocation(locationUp);
						}
					}
					if(originLocationRout.HasStairwellDown()){
						Location locationDown = originLocationRout.GetStairwellDownLocation();
						if(CanEnterLocation(u, locationDown)){
							locationsInRings[ring].Add(locationDown);
							AddTargetLocation(locationDown);
						}
					}
				}
				if(targetLocations.Count > 0){
					break;
				} 
				// A ring with no enterable location ends the search. From ring 2 on, the previous
				// ring's locations then become targets; an empty first ring leaves no target at
				// all.
				if(locationsInRings[ring].Count == 0){
					if(ring > 1){
						// No non-enterable location at start paths
						foreach(Location locationInRing in locationsInRings[ring-1]){
							AddTargetLocation(locationInRing);
						}
					}
					break;
				} 
			}
			vM.Display("RefreshRoutPaths", new object[]{paths});
			lastFrameTestedLocations = UnityEngine.Time.frameCount;
		}
	}

	private void AddTargetLocation(Location l){
		if(!targetLocations.Contains(l)){
			List<Location> path = new List<Location>();
			float pathMF = GetMFOfShortestPathAndAddToPath(originLocationRout, l, path);
			// A target is kept only when its path costs no more than the lowest cost so far, which
			// then drops to it. For example, costs of 3, then 2, then 3 keep the first two and
			// reject the third. An unreached target returns float.MaxValue and is never kept.
			if(pathMF <= lowestMF){
				l.hex.isTarget = true;
				targetLocations.Add(l);
				paths.Add(l.id, path);
				l.hex.RefreshRoutTarget();
				lowestMF = pathMF;
			}
		}
	}

	public bool CanEnterLocation(Unit u, Location l){
		bool blocked = false;
		bool closerToEnemy = false;
		// The enemy side is the defender unless u itself belongs to the defender.
		string enemySide = Scenario.SCENARIO_DEFENDER;
		if(u.owner == Scenario.SCENARIO_DEFENDER) enemySide = Scenario.SCENARIO_ATTACKER;
		// Blocked by closer known unit
		if(l.GetUnits(enemySide).Count > 0){
			blocked = true;
		}
		else{
			foreach(Unit unit in ww2t.scenario.GetListOfUnitsInLOSOf(u)){
				if (unit.IsKnownEnemy()){
					// A location nearer than the origin to a known enemy in u's LOS is blocked.
					// Otherwise, a location adjacent to that enemy is refused as moving closer.
					// For example, an enemy 3 hexes from the origin blocks a location 2 hexes from
					// it. The first such enemy decides the result.
					float turnArroundDistance = originLocationRout.hex.DistanceFrom(unit.hex);
					float moveToDistance = l.hex.DistanceFrom(unit.hex);
					if(moveToDistance < turnArroundDistance){
						blocked = true;
						break;
					}
					else if(unit.location.IsADJACENT(l)){ // that should be one unit only
						closerToEnemy = true;
						break;
					}
				}
			}
		}
		bool enterable = !blocked && !closerToEnemy;
		if(!enterable){
			// Refused locations are recorded so that the path search never routes through them.
			nonEnterableLocations.Add(l);
		}
		return enterable;
	}


	private float GetMFOfShortestPathAndAddToPath(Location start, Location goal, List<Location> path){
		float pathMF = float.MaxValue;
		// A* search: the frontier is ordered by cost so far plus hex distance to the goal. Its
		// comparer allows equal keys, and Values[0] is taken as the cheapest entry.
		SortedList<float, Location> frontier = new SortedList<float, Location>(new DuplicateKeyComparerLowToHigh<float>());
		frontier.Add(0, start);
		Dictionary<Location, Location> cameFrom = new Dictionary<Location, Location>();
		cameFrom.Add(start, null);
		Dictionary<Location, float> costSoFar = new Dictionary<Location, float>();
		costSoFar.Add(start, 0);
		int count = 0;
		Location current = null;
		// The search is capped at 200 expansions. If the goal is not reached by then, the result
		// is float.MaxValue and the path stays empty.
		while(frontier.Count > 0 && count < 200 ){
			count++;
			current = frontier.Values[0];
			frontier.RemoveAt(0);
			if(current.Equals(goal)){
				break;
			}
			foreach(Location next in current.GetADJACENTLocations()){
				if(next.type == Location.TYPE_CENTER && !nonEnterableLocations.Contains(next)){
					float newCost = costSoFar[current] + ww2t.terrainChart.GetMF(current, next);
					if(!costSoFar.ContainsKey(next) || newCost < costSoFar[next]){
						if(!costSoFar.ContainsKey(next)){
							costSoFar.Add(next, newCost);
						} else {
							costSoFar[next] = newCost;
						}
						float priority = newCost + HexCubeCoord.DISTANCE(goal.hex.cubeCoord, next.hex.cubeCoord);
						frontier.Add(priority, next);
						if(cameFrom.ContainsKey(next)){
							cameFrom[next] = current;
						} else {
							cameFrom.Add(next, current);
						}
					}
				}
			}
		}
		if(current != null && current.Equals(goal)){
			// A goal not reached keeps no path and no cost that a caller would take.
			pathMF = costSoFar[current];
			current = goal;
			path.Add(current);
			// The path is rebuilt backward through cameFrom and stored with the start first and
			// the goal last.
			while(!current.Equals(start)) {
				current = cameFrom[current];
				path.Insert(0, current);
			}
		}
		return pathMF;
	}


	public void ClearPaths(){
		// The first call creates the list. Later calls unflag the old targets' hexes and refresh
		// them before clearing the list.
		if(targetLocations == null){
			targetLocations = new List<Location>();
		}
		else{
			foreach(Location location in targetLocations){
				location.hex.isTarget = false;
				location.hex.RefreshRoutTarget();
			}
			targetLocations.Clear();
		}
		if(nonEnterableLocations != null){ 
			nonEnterableLocations.Clear();
		}
		if(paths != null){
			paths.Clear();
			vM.Display("RefreshRoutPaths", new object[]{paths});
		}
	}

	public void Command_AskCanRout(string actor, string item) {
		ShowTooltip(actor, item);
	}
}
