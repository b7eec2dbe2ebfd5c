/*
 * Lets a player place their sniper on one of a set of highlighted hexes chosen around the enemy's
 * units. Test_UI and Command_PlaceSniper each start a worker thread. That thread dispatches
 * TestInternal to the Unity dispatcher and waits for its result, then dispatches the button
 * update, the placement or the log. TestInternal requires a selected sniper, recomputes the target
 * hexes through DetermineHexes and needs the one selected location to lie in one of them. It
 * caches the sniper and hex that PlaceSniperInternal later uses. Target hexes are kept per side,
 * and clearing a list also clears its highlight flags.
 */
using System.Collections.Generic;
using UnityThreading;

public class PlaceSniperRule : AbstractPhaseRule {

    /// <summary>
    /// Created in IsInitialized with one list each for the scenario's attacker and defender; any
    /// other key throws on lookup.
    /// </summary>
    protected Dictionary<string, List<Hex>> targetHexes; 
	protected Hex hex;
	protected Sniper sniper;

	public PlaceSniperRule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_) {
		this.priority = 160;
		this.ww2tEvent = ww2tEvent_;
	}

	public override void IsInitialized () {
        targetHexes = new Dictionary<string, List<Hex>>();
        targetHexes.Add (ww2t.scenario.attacker, new List<Hex>());
        targetHexes.Add (ww2t.scenario.defender, new List<Hex>());
        base.IsInitialized ();
	}

    /**
     * NOTICE: Test method is KILLER to game loop, so its not called in the main thread.
     * Also, because unity is not trheadsafe, dispatching is needed to get something from unity
     */ 
    public override bool Test_UI (string actor) {
        UnityThreadHelper.CreateThread (() => {
		    TestInternal_UI (actor);        
            return;
        });
        // Returns at once; the real result only shows through the dispatched button update.
        return false; // no interpretable sync result availmable
    }

    public virtual bool TestInternal_UI (string actor) {
        var task = UnityThreadHelper.Dispatcher.Dispatch (() => {
            return TestInternal (actor);
        });
		// Blocks the worker thread until the dispatched test has returned.
		var canDo = task.Wait ();
		if (canDo) {
            UnityThreadHelper.Dispatcher.Dispatch (() => {
			    vM.Display ("EnableButton", "Place Sniper");		
			    this.tooltip = "Place Sniper on one of the highlighted hexes";
            });
		} else {
            UnityThreadHelper.Dispatcher.Dispatch (() => {
			    vM.Display ("DisableButton", "Place Sniper");
            });
		}
		return canDo;
    }

    // INVARIANT: No UI related changes are allowed. Thread-safe as they are called from sub-thread.
	protected bool TestInternal (string actor) {
		this.canDo = base.Test (actor);
		if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0) {
			tooltip = Tooltip.TOOLTIP_SETUP_SELECT_SNIPER;
			this.canDo = false;
            // A refusal also removes the actor's highlights.
            ClearTargetHexes (actor);
		}
		if (canDo) {
			this.sniper = null;
			foreach (PlayerCounter playerCounter in ww2t.selection.GetPlayerCounters (actor, actor)) {
				if (playerCounter.Is (typeof (Sniper))) {
					this.sniper = (Sniper) playerCounter;
					break;
				}
			}
			if (this.sniper == null) {
				this.tooltip = Tooltip.TOOLTIP_SETUP_SELECT_SNIPER;
				this.canDo = false;
                ClearTargetHexes (actor);
			}
		}
		if (canDo) {
            // Hexes are recomputed on each test before the location check, so the highlights
            // follow current enemy positions.
            DetermineHexes(actor);
		}
		if (this.canDo && ww2t.selection.GetLocations (actor).Count != 1) {
			this.tooltip = Tooltip.TOOLTIP_SETUP_SNIPER_LOCATION;
			this.canDo = false;
		}
		if (this.canDo) {
			this.hex = ww2t.selection.GetLocations (actor)[0].hex;
			if (!targetHexes[actor].Contains (this.hex)) {
				this.tooltip = Tooltip.TOOLTIP_SETUP_SNIPER_LOCATION;
				this.canDo = false;
			}
		}
		return this.canDo;
	}

    private void DetermineHexes (string actor) {
        var otherPlayer = ww2t.scenario.GetOtherSide (actor);
        // Both sides' lists and highlights are cleared, but only the actor's list is refilled.
        ClearTargetHexes (actor);
        ClearTargetHexes (otherPlayer);
        // determine unit hexes
        var max = 0;
        var enemyUnitHexes = new List<Hex>();
        foreach (Unit enemyUnit in this.ww2t.scenario.GetUnits (otherPlayer)) {
            if (!enemyUnitHexes.Contains (enemyUnit.location.hex) && !enemyUnit.location.hex.IsOffboard ()) {
                enemyUnitHexes.Add (enemyUnit.location.hex);
            } 
        }
        // there must be something on the map already in order to chose a counter		
        if (enemyUnitHexes.Count == 0) {
            // use all hexes instead
            foreach (Hex hex in this.ww2t.map.GetHexagons ()) {
                if (!hex.IsOffboard ()) {
                    targetHexes[actor].Add (hex);
                }
            }
        } else {
            var targetHexPriorty = new Dictionary<Hex, int> ();
            // determine possible hexes
            foreach (Hex hex in enemyUnitHexes) {
                // A hex free of enemy units scores 1 for each enemy-occupied hex within six rings
                // of it; rings are disjoint, so each enemy hex counts once.
                for (var ringRadius = 1; ringRadius <= 6; ringRadius++) {
                    var hexCubeCoords = HexCubeCoord.RING (hex.cubeCoord, ringRadius);
                    foreach (HexCubeCoord hexCubeCoord in hexCubeCoords) {
                        var targetHex = this.ww2t.map.GetHexByCubeCoord (hexCubeCoord);
                        if (targetHex != null && !targetHex.IsOffboard () && targetHex.GetUnits (otherPlayer).Count == 0) {
                            // gather prioroties
                            if (!targetHexPriorty.ContainsKey (targetHex)) {
                                targetHexPriorty.Add (targetHex, 1);
                            } else {
                                targetHexPriorty[targetHex]++;
                            }
                            // do not make locations sparse as morale checks with dices, that gives no chance, when the area is sparse
                            if (targetHexPriorty[targetHex] > max && max <= 5) {
                                targetHexes[actor].Clear();
                                max = targetHexPriorty[targetHex];
                            }
                            // Hexes at or above the current max are added; earlier entries stay
                            // until the next clear.
                            if (targetHexPriorty[targetHex] >= max) {
                                targetHexes[actor].Add(targetHex);
                            }
                        }
                    }

                }
            }
        }
        foreach (Hex hex in targetHexes[actor]) {
            hex.isTarget = true;
            hex.RefreshTarget ();
        }
    }
	
	public void Command_PlaceSniper (string actor) {
        UnityThreadHelper.CreateThread (() => {
            PlaceSniperThreaded (actor);
        });
	}

    private void PlaceSniperThreaded (string actor) {
        // dont trust the UI entirly, recalc
		var task = UnityThreadHelper.Dispatcher.Dispatch (() => {
            return TestInternal (actor);
        });
        var canDo = task.Wait ();
		if (canDo) {
            UnityThreadHelper.Dispatcher.Dispatch (() => {
                PlaceSniperInternal (actor);
            });
		} else {
            UnityThreadHelper.Dispatcher.Dispatch (() => {
                Log ();
            });
		}
    }

    private void PlaceSniperInternal (string actor) {
        // place Sniper
        sniper.Place (hex.GetLocation ());
        vM.Log ("Sniper placed");

        phase.Test_UI (ww2t.guiActor);
    }

	public void Command_AskCanPlaceSniper (string actor, string item) {
		ShowTooltip (actor, item);
	}
    
    /// <summary>
    /// Unhighlights and empties one side's list; side must be the attacker or defender key.
    /// </summary>
    public void ClearTargetHexes (string side) {
        foreach (Hex targetHex in targetHexes [side])  {
            targetHex.isTarget = false;
            targetHex.RefreshTarget ();
        }
		targetHexes [side].Clear ();
	}
    
} // end-of-class PlaceSniperRule
