/*
 * Carries out a search from the event's origin location. Test lets only the attacker search, and
 * only into up to the allowed number of distinct hexes adjacent to the origin; it stores the
 * origin hex plus those hexes for Command_PerformSearch, so Test must run first. The command
 * reveals concealed defender units and turns hidden ones concealed in those hexes. It builds a
 * die-roll modifier from good-order squads, half-squads and the best unpinned leader, and on a
 * modified roll of 1 or less applies casualty reduction to randomly chosen units of the moving
 * stack. It then runs concealment checks on the moving stack and frees the event.
 */
using System.Collections.Generic;

public class PerformSearchRule : AbstractPhaseRule {

	/// <summary>
	/// Origin of the search, resolved from the event's origin id in IsInitialized.
	/// </summary>
	private Location location;
	/// <summary>
	/// The same object as ww2tEvent, cast once so search fields can be read; the constructor throws
	/// if another event type is passed.
	/// </summary>
	private WW2TSearchEvent ww2tSearchEvent;
	/// <summary>
	/// Origin hex followed by the accepted adjacent hexes, rebuilt by each Test that reaches the
	/// loop and read by Command_PerformSearch.
	/// </summary>
	private List<Hex> searchedHexes;

	public PerformSearchRule  (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_) {
		this.priority = 180;
		this.ww2tEvent = ww2tEvent_;
		this.ww2tSearchEvent = (WW2TSearchEvent) ww2tEvent_;
	}

	public override void IsInitialized () {
		base.IsInitialized ();
		this.location = this.ww2t.map.GetLocationByID (this.ww2tSearchEvent.originLocationID);
	}

	public override bool Test_UI (string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Display ("EnableButton", "Perform Search");		
			this.tooltip = "Perform search to reveal concealed Units";
		} else {
			vM.Display ("DisableButton", "Perform Search");
		}
		return canDo;
	}

	public override bool Test (string actor) {
		this.canDo = base.Test (actor);
		if (this.canDo && actor != this.ww2t.scenario.attacker) {
			this.tooltip = Tooltip.TOOLTIP_SEARCH_ACTOR;
			this.canDo = false;
		}
		// When extra hexes may be searched, at least one location must be selected; the tooltip
		// appends the allowed count.
		if (this.canDo && ww2tSearchEvent.searchableHexesOtherThanOwn > 0 && this.ww2t.selection.GetLocations (actor).Count == 0) {	
			this.tooltip = Tooltip.TOOLTIP_PERFORM_SEARCH_HEXES + ww2tSearchEvent.searchableHexesOtherThanOwn;
			this.canDo = false;
		}
		// must be a specific amount of adjacent locations
		if (this.canDo) {
			// Seeding the list with the origin hex means a selection inside the origin hex, or a
			// second location in an already listed hex, falls to the else branch and refuses the
			// search. With searchableHexesOtherThanOwn 2, a third distinct adjacent hex finds
			// Count - 1 == 2 and is refused, so fewer hexes are accepted but never more. With an
			// allowance of 0, any selected location is refused.
			this.searchedHexes = new List<Hex>();
			this.searchedHexes.Add (this.location.hex);
			foreach (Location location_ in this.ww2t.selection.GetLocations (actor)) {
				if (this.location.hex.IsAdjacent (location_.hex) && !this.searchedHexes.Contains (location_.hex)) {
					// -1 coz, one is already in the list
					if (ww2tSearchEvent.searchableHexesOtherThanOwn == this.searchedHexes.Count - 1) {
						this.tooltip = Tooltip.TOOLTIP_PERFORM_SEARCH_HEX_COUNT + ww2tSearchEvent.searchableHexesOtherThanOwn;
						this.canDo = false;
						break;
					}
					this.searchedHexes.Add (location_.hex);
				} else {
					this.tooltip = Tooltip.TOOLTIP_PERFORM_SEARCH_HEX_ADJACENT;
					this.canDo = false;
					break;
				}
			}
		}
		return this.canDo;
	}

	public void Command_PerformSearch (string actor) {
		if (Test (actor)) {
			// drm collects the penalty from concealed good-order MMC; leaderDrm takes the chosen
			// leader's modifier, but only in the concealed branch.
			int drm = 0;
			int leaderDrm = 0;
			List<MMC> concealedMMC = new List<MMC> ();
			Leader concealedLeader = null;
			foreach (Hex searchedHex in this.searchedHexes) {
				foreach (Unit unit in searchedHex.GetUnits (this.ww2t.scenario.defender)) {
					if (unit.IsConcealed ()) {
						if (unit.IsInGoodOrder ()) {
							// The first concealed squad gives -1 and each later one -2. A
							// half-squad gives -1 only when a concealed MMC is already counted, so
							// a lone half-squad adds nothing. Example: squad, half-squad, squad
							// gives -1, -1, -2 = -4.
							if (unit.Is (typeof(Squad))) {
								if (concealedMMC.Count == 0) {
									drm = drm - 1;
								} else {
									drm = drm - 2;
								}
								concealedMMC.Add ((MMC)unit);
							} else if (unit.Is (typeof(HalfSquad))) {
								if (concealedMMC.Count > 0) {
									drm = drm - 1;
								}
								concealedMMC.Add ((MMC)unit);
							} else if (unit.Is (typeof(Leader))) {
								Leader leader = (Leader)unit;
								// The lower leadership DRM wins, and a pinned leader is never
								// chosen.
								if (concealedLeader == null || leader.GetLeadershipDRM () < concealedLeader.GetLeadershipDRM ()) {
									if (!leader.isPinned) {
										concealedLeader = leader;
										leaderDrm = concealedLeader.GetLeadershipDRM ();
									}
								}
							}
						}
						// Every concealed defender unit in the searched hexes is revealed, whether
						// or not it counted toward the modifier.
						unit.Unconceal ();
						unit.Refresh ();
						this.vM.Log ("Concealed enemy Unit #" + unit.id + " revealed due to Search");
					} else if (unit.IsHidden ()) {
						unit.Unhide ();
						unit.Conceal ();
						unit.Refresh ();
						this.vM.Log ("Hidden enemy Unit #" + unit.id + " now concealed due to Search");
					} else if (unit.IsInGoodOrder ()) {
						if (unit.Is (typeof(Squad)) || unit.Is (typeof(HalfSquad))) {
							concealedMMC.Add ((MMC)unit);
						} else if (unit.Is (typeof(Leader))) {
							Leader leader = (Leader)unit;
							if (concealedLeader == null || leader.GetLeadershipDRM () < concealedLeader.GetLeadershipDRM ()) {
								if (!leader.isPinned) {
									concealedLeader = leader;
								}
							}
						}
					}
				}
			}
			// The casualty roll is made only when some good-order MMC or unpinned leader was
			// found.
			if (concealedMMC.Count > 0 || concealedLeader != null) {
				int modifier = 0;
				// The leader modifier counts only alongside MMC; a lone leader leaves the modifier
				// at 0. Example: two concealed squads (-3) with a leader of -1 give -4, so a roll
				// of 5 totals 1 and inflicts casualties.
				if (concealedMMC.Count > 0) {
					modifier = drm + leaderDrm;
				}
				DiceRoll diceRoll = this.ww2t.dice.Roll (1);
				int sum = diceRoll.sum;
				int dicesum = sum + modifier;
				if (dicesum <= 1) {
					// Working copy of the stack's units, edited as casualties are reduced; a null
					// reduction result drops the unit, and a non-null one replaces it.
					List<Unit> units = new List<Unit> (this.ww2tSearchEvent.GetMovingStack ().GetUnits ());
					List<Unit> casualInfantry = this.ww2t.dice.RandomSelectUnits (this.ww2tSearchEvent.GetMovingStack ().GetUnits ());
					foreach (Unit infantry in casualInfantry) {
						Infantry crInfantry = infantry.CasualtyReduction (false);
						units.Remove (infantry);
						if (crInfantry != null) {
							units.Add (crInfantry);	
						}
					}
					// The moving stack is synced to its units left after reduction, so eliminated
					// units drop out of it.
					this.ww2tSearchEvent.GetMovingStack ().SyncUnits (units);

					ViewEvent viewEvent = new ViewEvent (this.location);
					viewEvent.AddLine ();
					viewEvent.AddValue ("Search Casualty dr");
					viewEvent.AddValue (this.ww2t.scenario.GetNationalityBySide (this.ww2t.scenario.defender), UnityEngine.Color.blue);
					viewEvent.AddLine ();
					viewEvent.AddValue ("dr " + sum + " + " + modifier + " (drm) = " + dicesum);
					viewEvent.AddLine ();
					viewEvent.AddValue ("Units CR");
					foreach (Unit cr in casualInfantry) {
						viewEvent.AddValue (" #" + cr.id);
					}
					this.ww2t.game.vM.Display ("ShowEvent", viewEvent);
				} else {
					ViewEvent viewEvent = new ViewEvent (this.location);
					viewEvent.AddLine ();
					viewEvent.AddValue ("Search Casualty dr");
					viewEvent.AddValue (this.ww2t.scenario.GetNationalityBySide (this.ww2t.scenario.defender), UnityEngine.Color.blue);
					viewEvent.AddLine ();
					viewEvent.AddValue ("dr " + sum + " + " + modifier + " (drm) = " + dicesum);
					viewEvent.AddLine ();
					viewEvent.AddValue ("No effect");
					this.ww2t.game.vM.Display ("ShowEvent", viewEvent);
				}
			}
			// Runs after every successful search, on whatever the moving stack holds after any
			// reduction, even when no roll was made.
			ConcealmentCheck concealmentCheck = new ConcealmentCheck (this.ww2t);
			List<Unit> movingUnits = new List<Unit> (this.ww2tSearchEvent.GetMovingStack ().GetUnits ());
			concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (movingUnits, true, false);
			concealmentCheck.RequestRevealEvent (movingUnits, this.ww2tSearchEvent.previousActor, this.ww2t.scenario.GetOtherSide (actor));
			this.ww2tEvent.Free ();
		} else {
			this.Log ();
		}
	}

	public void Command_AskCanPerformSearch (string actor, string item) {
		this.ShowTooltip (actor, item);
	}

} // end-of-class PerformSearchRule
