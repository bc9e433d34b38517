/*
 * Runs a computer opponent that, once a second, issues commands and drops units through two events
 * whose subscribers carry them out. Update counts down the cooldown and "handled" timers every
 * frame and calls ProcessAI on a one-second timer. ProcessAI sorts units and victory locations
 * into own and other, gives each selected command that has cooled down its own target-picking
 * rule, and then drops at most one unit: either a counter to the most threatening enemy that is
 * not yet handled, or the fastest ready unit sent toward a location this player does not hold.
 * Three fuzzy modules are built once in InitializeAI and score units for these choices. Start must
 * run before the first running frame, and decisions begin only after the loading view reports its
 * animation complete.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComputerPlayerAI : MonoBehaviour, IGameCommander {

	/// <summary>
	/// Raised by DropUnit once CanDropUnit accepts a spot; with no subscriber no unit is dropped
	/// and no unit cooldown starts.
	/// </summary>
	public event PlayerUnitDeployDelegate OnUnitDeploy;

	/// <summary>
	/// Raised by DeployCommand; with no subscriber commands are never issued and their cooldowns
	/// never restart.
	/// </summary>
	public event PlayerCommandDeployDelegate OnCommandDeploy;

	[HideInInspector]
	public PlayerData playerData;

	GameController gameController;

	MatchData matchData;

	/// <summary>
	/// Each module is built once in InitializeAI and reused; every ranking call overwrites the
	/// module's inputs before defuzzifying, so a result depends only on the unit passed in.
	/// </summary>
	FuzzyLib.FuzzyModule threateningFuzzyModule;

	FuzzyLib.FuzzyModule rankAgainstFuzzyModule;

	FuzzyLib.FuzzyModule rankChargeFuzzyModule;

	/// <summary>
	/// Filled once in InitializeAI. The fuzzy variables named "VP" + id + "inline" and "VP" + id +
	/// "distance" are built from this array and looked up again by the same names when ranking, so
	/// it must not change after setup.
	/// </summary>
	VictoryLocation[] victoryLocations;

	bool initialized;

	/// <summary>
	/// The direction this player's units advance in. Drops are placed 250 to 350 units against it,
	/// and Sweep and Redirect targets are moved 60 units back along it.
	/// </summary>
	Vector3 moveDirectionVector;

	/// <summary>
	/// Seconds until the next ProcessAI run; Start sets it to one so the first decision comes a
	/// second after loading finishes.
	/// </summary>
	float processTimer;

	/// <summary>
	/// Set by HandleAnimationComplete; until then Update does no countdowns and makes no decisions.
	/// </summary>
	bool loadingComplete;

	LoadingView loadingView;

	/// <summary>
	/// Seconds before each selected unit definition may be dropped again; zero or less means ready.
	/// DropUnit sets it from the definition's cooldown.
	/// </summary>
	Dictionary<ushort, float> unitCooldown;

	/// <summary>
	/// Seconds before each selected command may be used again; ProcessAI skips a command while its
	/// value is above zero, and DeployCommand restarts it.
	/// </summary>
	Dictionary<ushort, float> commandCooldown;

	/// <summary>
	/// Maps an enemy unit id to the seconds during which that unit counts as already dealt with.
	/// The Delay and Redirect choices and the final threat choice skip a unit while its value is
	/// above zero. Flee, Trap, Delay, Redirect and a successful defensive drop set it.
	/// </summary>
	Dictionary<ushort, float> handledUnitTimer;

	/// <summary>
	/// Seconds before another unit is sent toward each victory location; seeded to zero per
	/// location so every location is open at first.
	/// </summary>
	Dictionary<int, float> handledVLTimer;

	/// <summary>
	/// Set by OnPauseGame and cleared by OnResumeGame; while set, Update freezes every timer.
	/// </summary>
	bool paused;

	/// <summary>
	/// Caches scene objects and creates empty dictionaries; they are filled only in InitializeAI,
	/// once the game state is Running. The OnAnimationComplete subscription made here is what later
	/// sets loadingComplete.
	/// </summary>
	void Start() {
		matchData = (MatchData) FindObjectOfType(typeof(MatchData));
		gameController = GameObject.FindGameObjectWithTag("GameController")
			.GetComponent<GameController>();
		unitCooldown = new Dictionary<ushort, float>();
		commandCooldown = new Dictionary<ushort, float>();
		handledUnitTimer = new Dictionary<ushort, float>();
		handledVLTimer = new Dictionary<int, float>();
		moveDirectionVector = DirectionUtil.GetVector(playerData.direction, matchData.mapDirection);
		loadingView = (LoadingView) FindObjectOfType(typeof(LoadingView));
		loadingView.OnAnimationComplete += HandleAnimationComplete;
		initialized = false;
		processTimer = 1f;
		loadingComplete = false;
	}

	void OnPauseGame() {
		paused = true;
	}

	void OnResumeGame() {
		paused = false;
	}

	void Update() {
		if (paused || gameController.gameState != GameController.GameState.Running) {
			return;
		}
		// InitializeAI runs on the first running frame, even before loading ends, so the cooldown
		// keys exist before any countdown indexes them.
		if (!initialized) {
			InitializeAI();
		}
		if (!loadingComplete) {
			return;
		}
		processTimer -= Time.deltaTime;
		foreach (UnitDefinition unit in playerData.selectedUnits) {
			unitCooldown[unit.id] -= Time.deltaTime;
		}
		foreach (CommandDefinition command in playerData.selectedCommands) {
			commandCooldown[command.id] -= Time.deltaTime;
		}
		// The keys are copied first because changing or removing entries while enumerating the
		// dictionary's own key collection throws InvalidOperationException.
		List<ushort> allTimerKeys = new List<ushort>(handledUnitTimer.Keys);
		foreach (ushort unitId in allTimerKeys) {
			// Entries for units that GetUnitById no longer finds are dropped, so the dictionary
			// does not keep destroyed units.
			if (gameController.GetUnitById(unitId) == null) {
				handledUnitTimer.Remove(unitId);
				continue;
			}
			handledUnitTimer[unitId] -= Time.deltaTime;
		}
		List<int> allVLKeys = new List<int>(handledVLTimer.Keys);
		// Location timers keep counting below zero; any value at or below zero means the location
		// may be targeted again.
		foreach (int id in allVLKeys) {
			handledVLTimer[id] -= Time.deltaTime;
		}
		// Adding one instead of resetting keeps the overshoot: a timer at -0.02 becomes 0.98, so
		// runs average one per second. After a long frame there is still only one run per frame.
		if (processTimer <= 0f) {
			processTimer++;
			ProcessAI();
		}
	}

	void HandleAnimationComplete() {
		loadingComplete = true;
	}

	/// <summary>
	/// The flag is set first so this runs once. victoryLocations must be found before the three
	/// Setup calls, because the threatening and charge modules add fuzzy variables for each
	/// location.
	/// </summary>
	void InitializeAI() {
		initialized = true;
		victoryLocations = FindObjectsOfType(typeof(VictoryLocation)) as VictoryLocation[];
		SetupThreatening();
		SetupRankAgainst();
		SetupRankCharge();
		foreach (UnitDefinition unit in playerData.selectedUnits) {
			unitCooldown[unit.id] = 0f;
		}
		foreach (CommandDefinition command in playerData.selectedCommands) {
			commandCooldown[command.id] = 0f;
		}
		foreach (VictoryLocation victoryLocation in victoryLocations) {
			handledVLTimer[victoryLocation.id] = 0f;
		}
	}

	/// <summary>
	/// Each tick works through every selected command in selection order. Each command that has
	/// cooled down picks its own target and deploys at most once. After the commands, at most one
	/// unit drop is attempted.
	/// </summary>
	void ProcessAI() {
		// my victory locations and other victory location lists
		List<VictoryLocation> myVLList = new List<VictoryLocation>();
		List<VictoryLocation> otherVLList = new List<VictoryLocation>();
		foreach (VictoryLocation victoryLocation in victoryLocations) {
			// Locations with no occupier count as other locations, so they are candidates for the
			// attack at the end of this method.
			if (victoryLocation.occupier == null || victoryLocation.occupier.id != playerData.id) {
				otherVLList.Add(victoryLocation);
			} else {
				myVLList.Add(victoryLocation);
			}
		}
		// my unit and other unit lists
		List<BaseUnit> myUnitList = new List<BaseUnit>();
		List<BaseUnit> otherUnitList = new List<BaseUnit>();
		foreach (BaseUnit baseUnit in gameController.GetUnits()) { 
			if (baseUnit.playerData.id == playerData.id) {
				myUnitList.Add(baseUnit);
			} else {
				otherUnitList.Add(baseUnit);
			}
		}
		// go through own commands
		foreach (CommandDefinition commandDefinition in playerData.selectedCommands) {
			ushort id = commandDefinition.id;
			// check if cooled down
			if (commandCooldown[id] > 0) {
				continue;
			}
			// Charge picks the own unit that is not fighting and not stationary with the highest
			// RankCharge. The rank must be above zero. It is computed before the filters, but only
			// units that pass are compared.
			if (id == (ushort) Command.Charge) {
				float highestRank = 0f;
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in myUnitList) {
					float curRank = RankCharge(baseUnit);
					if (baseUnit is InfantryUnit && ((InfantryUnit) baseUnit).State == InfantryUnit.InfantryState.Fighting) {
						continue;
					}
					if (baseUnit is VehicleUnit && ((VehicleUnit) baseUnit).State == VehicleUnit.VehicleState.Fighting) {
						continue;
					}
					if (baseUnit is StationaryUnit) {
						continue;
					}
					if (curRank > highestRank) {
						highestRank = curRank;
						bestUnit = baseUnit;
					}
				}
				if (bestUnit != null) {
					DeployCommand(bestUnit.transform.position, commandDefinition, bestUnit);
				}
			} else if (id == (ushort) Command.Attack) {
				// Attack picks the own fighting unit with the lowest rank against its current
				// target. Infantry look at the soft target first; vehicles and stationary units
				// look at the hard target first. The own unit is passed as
				// RankUnitAgainstUnitDef's enemy argument and its target's definition as the own
				// argument. A fighting unit with neither target keeps rank zero, so it beats every
				// unit with a positive rank.
				float lowestRank = System.Single.MaxValue;
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in myUnitList) {
					float ownRank = 0f;
					if (baseUnit is InfantryUnit) {
						InfantryUnit infantryUnit = (InfantryUnit) baseUnit;
						if (infantryUnit.State != InfantryUnit.InfantryState.Fighting) {
							continue;
						}
						if (infantryUnit.SoftTarget != null) {
							ownRank = RankUnitAgainstUnitDef(baseUnit, infantryUnit.SoftTarget.unitDefinition);
						} else if (infantryUnit.HardTarget != null) {
							ownRank = RankUnitAgainstUnitDef(baseUnit, infantryUnit.HardTarget.unitDefinition);
						}
					} else if (baseUnit is VehicleUnit) {
						VehicleUnit vehicleUnit = (VehicleUnit) baseUnit;
						if (vehicleUnit.State != VehicleUnit.VehicleState.Fighting) {
							continue;
						}
						if (vehicleUnit.HardTarget != null) {
							ownRank = RankUnitAgainstUnitDef(baseUnit, vehicleUnit.HardTarget.unitDefinition);
						} else if (vehicleUnit.SoftTarget != null) {
							ownRank = RankUnitAgainstUnitDef(baseUnit, vehicleUnit.SoftTarget.unitDefinition);
						}
					} else if (baseUnit is StationaryUnit) {
						StationaryUnit stationaryUnit = (StationaryUnit) baseUnit;
						if (stationaryUnit.State != StationaryUnit.StationaryState.Fighting) {
							continue;
						}
						if (stationaryUnit.HardTarget != null) {
							ownRank = RankUnitAgainstUnitDef(baseUnit, stationaryUnit.HardTarget.unitDefinition);
						} else if (stationaryUnit.SoftTarget != null) {
							ownRank = RankUnitAgainstUnitDef(baseUnit, stationaryUnit.SoftTarget.unitDefinition);
						}
					}
					if (ownRank < lowestRank) {
						lowestRank = ownRank;
						bestUnit = baseUnit;
					}
				}
				if (bestUnit != null) {
					DeployCommand(bestUnit.transform.position, commandDefinition, bestUnit);
				}
			} else if (id == (ushort)Command.Medkit) {
				// Medkit considers own units below 45% health and picks the one with the largest
				// maximum health. Example: a unit with maximum 200 at 80 has ratio 0.4 and
				// qualifies; at 100 the ratio is 0.5 and it does not. A tie keeps the earlier
				// unit.
				float highestHealth = 0f;
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in myUnitList) {
					float unitHealth = baseUnit.unitDefinition.health;
					if (unitHealth > highestHealth && (float) baseUnit.health / (float) baseUnit.unitDefinition.health < 0.45f) {
						highestHealth = unitHealth;
						bestUnit = baseUnit;
					}
				}
				if (bestUnit != null) {
					DeployCommand(bestUnit.transform.position, commandDefinition, bestUnit);
				}
			} else if (id == (ushort) Command.Emp) {
				// EMP targets the enemy unit that is not stationary with the highest RankCharge,
				// so slow enemies and enemies lined up with a location are preferred.
				float highestRank = 0f;
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in otherUnitList) {
					float unitRank = RankCharge(baseUnit);
					if (baseUnit is StationaryUnit) {
						continue;
					}
					if (unitRank > highestRank) {
						highestRank = unitRank;
						bestUnit = baseUnit;
					}
				}
				if (bestUnit != null) {
					DeployCommand(bestUnit.transform.position, commandDefinition, bestUnit);
				}
			} else if (id == (ushort) Command.Flee) {
				// Flee targets the highest-RankCharge enemy that is not fighting, not assaulting
				// and not stationary, then marks it handled.
				float highestRank = 0f;
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in otherUnitList) {
					float unitRank = RankCharge(baseUnit);
					if (baseUnit is InfantryUnit && (((InfantryUnit) baseUnit).State == InfantryUnit.InfantryState.Fighting || baseUnit.assault)) {
						continue;
					}
					if (baseUnit is VehicleUnit && (((VehicleUnit) baseUnit).State == VehicleUnit.VehicleState.Fighting || baseUnit.assault)) {
						continue;
					}
					if (baseUnit is StationaryUnit) {
						continue;
					}
					if (unitRank > highestRank) {
						highestRank = unitRank;
						bestUnit = baseUnit;
					}
				}
				if (bestUnit != null) {
					DeployCommand(bestUnit.transform.position, commandDefinition, bestUnit);
					// The handled timer only rises to five seconds and never drops: a unit with
					// eight seconds left keeps eight.
					if (!handledUnitTimer.ContainsKey(bestUnit.id) || handledUnitTimer[bestUnit.id] <= 5f) {
						handledUnitTimer[bestUnit.id] = 5f;
					}
				}
			} else if (id == (ushort) Command.Sweep) {
				// Sweep looks for the enemy unit with the most enemy units around it, in a spot
				// where this player has few units.
				int highestEnemiesAround = 0;
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in otherUnitList) {
					// With no layer mask the sphere returns every collider in range; only
					// colliders with a BaseUnit are counted. The centre unit counts itself among
					// the enemies when its own collider is found.
					Collider[] colliders = Physics.OverlapSphere(baseUnit.transform.position, commandDefinition.radius * 10f);
					int ownUnitsAround = 0;
					int enemyUnitsAround = 0;
					foreach (Collider collider in colliders) {
						BaseUnit otherUnit = collider.GetComponent<BaseUnit>();
						if (otherUnit == null) {
							continue;
						}
						if (otherUnit.playerData.id == playerData.id) {
							++ownUnitsAround;
							continue;
						}
						++enemyUnitsAround;
					}
					// This uses integer division. With 3 to 5 enemies, enemy/3 is 1, so no own
					// unit may be near. With 7 enemies it is 2, which allows one own unit.
					if (ownUnitsAround >= enemyUnitsAround / 3) {
						continue;
					}
					// Two or fewer enemies is too small a group to sweep.
					if (enemyUnitsAround <= 2) {
						continue;
					}
					if (enemyUnitsAround > highestEnemiesAround) {
						highestEnemiesAround = enemyUnitsAround;
						bestUnit = baseUnit;
					}
				}
				if (bestUnit != null) {
					// This is the absolute forward map coordinate: z on North/South maps, x
					// otherwise. At 190 or beyond, continue moves on to the next command without
					// deploying.
					float distanceToMyVL = Mathf.Abs(matchData.mapDirection == MapDirection.North || matchData.mapDirection == MapDirection.South ? bestUnit.transform.position.z : bestUnit.transform.position.x);
					if (distanceToMyVL >= 190) {
						continue;
					}
					Vector3 target = bestUnit.transform.position;
					// The target is shifted 60 units against this player's move direction instead
					// of landing on the chosen enemy.
					target -= (moveDirectionVector.normalized * 60f);
					DeployCommand(target, commandDefinition, bestUnit);
				}
			} else if (id == (ushort) Command.Trap) {
				// Trap picks the enemy fighting unit that ranks highest against its own current
				// target, so it picks enemies that are winning their fight, and then marks that
				// unit handled.
				float highestRank = 0f;
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in otherUnitList) {
					float unitRank = 0f;
					if (baseUnit is InfantryUnit) {
						InfantryUnit infantryUnit = (InfantryUnit) baseUnit;
						if (infantryUnit.State != InfantryUnit.InfantryState.Fighting) {
							continue;
						}
						if (infantryUnit.SoftTarget != null) {
							unitRank = RankUnitAgainstUnitDef(baseUnit, infantryUnit.SoftTarget.unitDefinition);
						} else if (infantryUnit.HardTarget != null) {
							unitRank = RankUnitAgainstUnitDef(baseUnit, infantryUnit.HardTarget.unitDefinition);
						}
					} else if (baseUnit is VehicleUnit) {
						VehicleUnit vehicleUnit = (VehicleUnit) baseUnit;
						if (vehicleUnit.State != VehicleUnit.VehicleState.Fighting) {
							continue;
						}
						if (vehicleUnit.HardTarget != null) {
							unitRank = RankUnitAgainstUnitDef(baseUnit, vehicleUnit.HardTarget.unitDefinition);
						} else if (vehicleUnit.SoftTarget != null) {
							unitRank = RankUnitAgainstUnitDef(baseUnit, vehicleUnit.SoftTarget.unitDefinition);
						}
					} else if (baseUnit is StationaryUnit) {
						StationaryUnit stationaryUnit = (StationaryUnit) baseUnit;
						if (stationaryUnit.State != StationaryUnit.StationaryState.Fighting) {
							continue;
						}
						if (stationaryUnit.HardTarget != null) {
							unitRank = RankUnitAgainstUnitDef(baseUnit, stationaryUnit.HardTarget.unitDefinition);
						} else if (stationaryUnit.SoftTarget != null) {
							unitRank = RankUnitAgainstUnitDef(baseUnit, stationaryUnit.SoftTarget.unitDefinition);
						}
					}
					if (unitRank > highestRank) {
						highestRank = unitRank;
						bestUnit = baseUnit;
					}
				}
				if (bestUnit != null) {
					DeployCommand(bestUnit.transform.position, commandDefinition, bestUnit);
					// The handled timer only rises to three seconds; a longer one is kept.
					if (!handledUnitTimer.ContainsKey(bestUnit.id) || handledUnitTimer[bestUnit.id] <= 3f) {
						handledUnitTimer[bestUnit.id] = 3f;
					}
				}
			} else if (id == (ushort) Command.Delay) {
				// Delay takes the most threatening enemy not already handled. The checks below run
				// only after this choice, so if the chosen unit fails them, no other enemy is
				// tried this tick.
				float highestRank = 0f;
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in otherUnitList) {
					float unitRank = RankThreatening(baseUnit);
					if (unitRank > highestRank) {
						if (!handledUnitTimer.ContainsKey(baseUnit.id) || handledUnitTimer[baseUnit.id] <= 0f) {
							highestRank = unitRank;
							bestUnit = baseUnit;
						}
					}
				}
				if (bestUnit != null) {
					float distanceToMyVL = Mathf.Abs(matchData.mapDirection == MapDirection.North || matchData.mapDirection == MapDirection.South ? bestUnit.transform.position.z : bestUnit.transform.position.x);
					// Ranks from 47 through 53.5 inclusive are skipped. Example: 50 is skipped,
					// while 55 or 40 go on to the next checks.
					if (!(highestRank < 47 || highestRank > 53.5f)) {
						continue;
					}
					if (distanceToMyVL >= 190) {
						continue;
					}
					// Only units whose definition has the Hard target type are delayed.
					if (bestUnit.unitDefinition.targettype != TargetType.Hard) {
						continue;
					}
					DeployCommand(bestUnit.transform.position, commandDefinition, bestUnit);
					if (!handledUnitTimer.ContainsKey(bestUnit.id) || handledUnitTimer[bestUnit.id] <= 10f) {
						handledUnitTimer[bestUnit.id] = 10f;
					}
				}
			} else if (id == (ushort) Command.Redirect) {
				// Redirect chooses like Delay, but it accepts only Soft target types, aims 60
				// units back along the move direction, and marks the unit for five seconds.
				float highestRank = 0f;
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in otherUnitList) {
					float unitRank = RankThreatening(baseUnit);
					if (unitRank > highestRank) {
						if (!handledUnitTimer.ContainsKey(baseUnit.id) || handledUnitTimer[baseUnit.id] <= 0f) {
							highestRank = unitRank;
							bestUnit = baseUnit;
						}
					}
				}
				if (bestUnit != null) {
					float distanceToMyVL = Mathf.Abs(matchData.mapDirection == MapDirection.North || matchData.mapDirection == MapDirection.South ? bestUnit.transform.position.z : bestUnit.transform.position.x);
					if (!(highestRank < 47 || highestRank > 53.5f)) {
						continue;
					}
					if (distanceToMyVL >= 190) {
						continue;
					}
					if (bestUnit.unitDefinition.targettype != TargetType.Soft) {
						continue;
					}
					Vector3 target = bestUnit.transform.position;
					target -= (moveDirectionVector.normalized * 60f);
					DeployCommand(target, commandDefinition, bestUnit);
					if (!handledUnitTimer.ContainsKey(bestUnit.id) || handledUnitTimer[bestUnit.id] <= 5f) {
						handledUnitTimer[bestUnit.id] = 5f;
					}
				}
			} else if (id == (ushort) Command.Charge2) {
				// Charge2 picks the own fighting infantry or vehicle with the highest RankCharge.
				// Stationary units are excluded, and units of any other class skip the state
				// check.
				float highestRank = 0f;
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in myUnitList) {
					float ownRank = RankCharge(baseUnit);
					if (baseUnit is InfantryUnit) {
						InfantryUnit infantryUnit = (InfantryUnit) baseUnit;
						if (infantryUnit.State != InfantryUnit.InfantryState.Fighting) {
							continue;
						}
					} else if (baseUnit is VehicleUnit) {
						VehicleUnit vehicleUnit = (VehicleUnit) baseUnit;
						if (vehicleUnit.State != VehicleUnit.VehicleState.Fighting) {
							continue;
						}
					} else if (baseUnit is StationaryUnit) {
						continue;
					}
					if (ownRank > highestRank) {
						highestRank = ownRank;
						bestUnit = baseUnit;
					}
				}
				if (bestUnit != null) {
					DeployCommand(bestUnit.transform.position, commandDefinition, bestUnit);
				}
			} else if (id == (ushort) Command.Attack2) {
				// Attack2 uses no ranking. The last own unit in list order with hasEnemyModifier
				// wins; only when there is none does it take the last enemy with hasOwnModifier.
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in myUnitList) {
					if (baseUnit.hasEnemyModifier) {
						bestUnit = baseUnit;
					}
				}
				if (bestUnit == null) {
					foreach (BaseUnit baseUnit in otherUnitList) {
						if (baseUnit.hasOwnModifier) {
							bestUnit = baseUnit;
						}
					}
				}
				if (bestUnit != null) {
					DeployCommand(bestUnit.transform.position, commandDefinition, bestUnit);
				}
			} else if (id == (ushort) Command.Protect) {
				// Protect picks the own unit with the most other-layer units within its longest
				// range. Ties go to the unit with the higher expected damage.
				int highestEnemiesAround = 0;
				float highestDamage = 0f;
				BaseUnit bestUnit = null;
				foreach (BaseUnit baseUnit in myUnitList) {
					UnitDefinition unitDef = baseUnit.unitDefinition;
					// XOR toggles this player's layer bit. It removes own units from the query
					// only while that bit is set in unitLayersMask.
					int unitMask = gameController.unitLayersMask ^ (1 << playerData.layer);
					float maxDistance = Mathf.Max(unitDef.rangehardmax, unitDef.rangesoftmax);
					// The radius is the larger of the two maximum ranges times 10. Every BaseUnit
					// found on the remaining layers counts as nearby.
					Collider[] colliders = Physics.OverlapSphere(baseUnit.transform.position, maxDistance * 10f, unitMask);
					int otherUnitsAround = 0;
					foreach (Collider collider in colliders) {
						BaseUnit otherUnit = collider.GetComponent<BaseUnit>();
						if (otherUnit == null) {
							continue;
						}
						++otherUnitsAround;
					}
					// Rate of fire times the sum of hard and soft damage; used only to break ties
					// on the nearby count.
					float expDamage = (unitDef.rofrateoffirepersecond * (unitDef.damagevshardtarget + unitDef.damagevssofttarget));
					// A unit needs more than two units nearby and more than half its maximum
					// health to be considered.
					if (otherUnitsAround > 2 && baseUnit.health > unitDef.health * .5f) {
						if (otherUnitsAround > highestEnemiesAround || (otherUnitsAround == highestEnemiesAround && expDamage > highestDamage)) {
							highestDamage = expDamage;
							highestEnemiesAround = otherUnitsAround;
							bestUnit = baseUnit;
						}
					}
				}
				if (bestUnit != null) {
					DeployCommand(bestUnit.transform.position, commandDefinition, bestUnit);
				}
			}
		}

		// overall highest threat
		float highestThreat = 0f;
		// Only enemies not marked handled can be the top threat. Whether one is found decides
		// between defending and attacking a location.
		BaseUnit highestThreatUnit = null;
		foreach (BaseUnit baseUnit in otherUnitList) {
			float curRank = RankThreatening(baseUnit);
			if (curRank > highestThreat) {
				if (!handledUnitTimer.ContainsKey(baseUnit.id) || handledUnitTimer[baseUnit.id] <= 0f) {
					highestThreat = curRank;
					highestThreatUnit = baseUnit;
				}
			}
		}
		//if critical unit
		if (highestThreatUnit != null) {
			//defend
			if (highestThreat >= 47f) {
				// A threat found but ranked below 47 leads to no drop this tick, because the
				// location attack runs only when no unhandled enemy ranks above zero.
				UnitDefinition? unitDef = ChooseUnitToAttack(highestThreatUnit);
				if (unitDef != null) {
					// Up to six tries with a widening spread: exp is 6.6, 13.2 and so on up to
					// 39.6. The x offset is the counter unit's maximum range against the threat's
					// target type times a random factor within plus or minus exp, clamped to ±240.
					// Example: a range of 20 allows up to ±132 on the first try.
					for (int i = 0; i < 6; ++i) {
						Vector3 unitMapPos = DirectionUtil.WorldToMap(matchData.mapDirection, highestThreatUnit.transform.position);
						float exp = (i + 1) * 6.6f;
						float range = highestThreatUnit.unitDefinition.targettype == TargetType.Soft ? unitDef.Value.rangesoftmax : unitDef.Value.rangehardmax;
						float x = Mathf.Clamp(unitMapPos.x + range * Random.Range(-exp, exp), -240f, 240f);
						if (DropUnit(x, unitDef.Value)) {
							// On success the threat is marked handled for ten seconds so later
							// ticks look at other enemies; if all six tries fail it stays
							// unmarked.
							handledUnitTimer[highestThreatUnit.id] = 10f;
							break;
						}
					}
				}
			}
		} else {
			// attack vl
			foreach (VictoryLocation victoryLocation in otherVLList) {
				if (handledVLTimer[victoryLocation.id] > 0) {
					continue;
				}
				// This choice does not depend on the location, so once it returns null, no later
				// location gets a unit this tick either.
				UnitDefinition? unitDef = ChooseUnitToGetVictoryPoint();
				if (unitDef != null) {
					// The cast requires each victory location's collider to be a SphereCollider;
					// its radius sets the lateral spread of the drop.
					SphereCollider vlCollider = (SphereCollider) victoryLocation.collider;
					Vector3 mapPos = DirectionUtil.WorldToMap(matchData.mapDirection, victoryLocation.transform.position);
					float x = Mathf.Clamp(mapPos.x + vlCollider.radius * Random.Range(-1f, 1f), -240f, 240f);
					DropUnit(x, unitDef.Value);
					// The timer is set even when DropUnit fails, so the location waits ten seconds
					// either way. The break limits this to one location per tick.
					handledVLTimer[victoryLocation.id] = 10f;
					break;
				}
			}
		}
	}

// commands

	bool DeployCommand(Vector3 position, CommandDefinition commandDefinition, BaseUnit selected) {
		// The cooldown restarts only when a subscriber received the command. The return value
		// tells whether the event was raised.
		if (OnCommandDeploy != null) {
			OnCommandDeploy(playerData, commandDefinition, new AiSelector(position, selected, true));
			commandCooldown[commandDefinition.id] = commandDefinition.cooldown;
			return true;
		}
		return false;
	}

	// unit management

	bool DropUnit(float xPosition, UnitDefinition unitDefinition) {
		// The base point lies a random 250 to 350 units against the move direction from the world
		// origin. It is shifted sideways by xPosition along the map-rotated right axis, so
		// xPosition is a lateral map coordinate.
		Vector3 position = moveDirectionVector.normalized * Random.Range(-250f, -350f) + DirectionUtil.GetRotation(matchData.mapDirection) * Vector3.right * xPosition;
		Vector3 finalPos;
		// The unit cooldown restarts only when the spot passes CanDropUnit and a subscriber
		// exists.
		if (OnUnitDeploy != null && CanDropUnit(unitDefinition.id, position, out finalPos)) {
			OnUnitDeploy(playerData, unitDefinition, new AiSelector(finalPos, null, true));
			unitCooldown[unitDefinition.id] = unitDefinition.cooldown;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Casts a ray from the main camera through the requested point and takes the first hit, which
	/// can lie in front of that point. A capsule of the unit's length along the move direction,
	/// with radius half its width and raised half its height, must touch nothing on the unit
	/// layers. With no hit it returns false and a zero position.
	/// </summary>
	bool CanDropUnit(ushort unitId, Vector3 requestedPos, out Vector3 finalPos) {
		Vector3 unitSize = gameController.GetUnitSizeByDefinitionId(unitId);
		Vector3 vpPos = Camera.main.WorldToViewportPoint(requestedPos);
		Ray ray = Camera.main.ViewportPointToRay(vpPos);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit)) {
			Vector3 dir = moveDirectionVector * (unitSize.z / 2f);
			Vector3 p0 = hit.point - dir;
			Vector3 p1 = hit.point + dir;
			p0.y += unitSize.y / 2f;
			p1.y += unitSize.y / 2f;
			finalPos = hit.point;
			return !Physics.CheckCapsule(p0, p1, unitSize.x / 2f, gameController.unitLayersMask);
		}
		finalPos = Vector3.zero;
		return false;
	}

	/// <summary>
	/// Picks the ready selected unit with the highest movement value. A tie keeps the earlier unit.
	/// Returns null when none is ready or none moves above zero.
	/// </summary>
	UnitDefinition? ChooseUnitToGetVictoryPoint() {
		float highestMovement = 0f;
		UnitDefinition? retUnitDefinition = null;
		foreach (UnitDefinition unitDefinition in playerData.selectedUnits) {
			ushort id = unitDefinition.id;
			if (!unitCooldown.ContainsKey(id) || unitCooldown[id] > 0f) {
				continue;
			}
			float movement = unitDefinition.movement;
			if (movement > highestMovement) {
				highestMovement = movement;
				retUnitDefinition = unitDefinition;
			}
		}
		return retUnitDefinition;
	}

	/// <summary>
	/// Picks the ready definition that ranks highest against the given enemy. The enemy is passed
	/// as the enemy argument and the candidate as own. Returns null when nothing ranks above zero.
	/// </summary>
	UnitDefinition? ChooseUnitToAttack(BaseUnit enemy) {
		float highestRank = 0f;
		UnitDefinition? retUnitDefinition = null;
		foreach (UnitDefinition unitDefinition in playerData.selectedUnits) {
			ushort id = unitDefinition.id;
			if (!unitCooldown.ContainsKey(id) || unitCooldown[id] > 0f) {
				continue;
			}
			float unitRank = RankUnitAgainstUnitDef(enemy, unitDefinition);
			if (unitRank > highestRank) {
				highestRank = unitRank;
				retUnitDefinition = unitDefinition;
			}
		}
		return retUnitDefinition;
	}

	// Threatening

	void SetupThreatening() {
		// Inputs are the health ratio from 0 to 1, the distance from RankThreatening (sets span 0
		// to 800), and two inputs per victory location. The Rank output runs from 0 to 100.
		threateningFuzzyModule = new FuzzyLib.FuzzyModule();
		FuzzyLib.FuzzyVariable rankFLV = threateningFuzzyModule.CreateFLV("Rank");
		FuzzyLib.FuzzyTerm lowRank = rankFLV.AddFuzzySet("low", FuzzyLib.FuzzySet.CreateLeftShoulderSet(0, 25, 50));
		FuzzyLib.FuzzyTerm mediumRank = rankFLV.AddFuzzySet("medium", FuzzyLib.FuzzySet.CreateTriangularSet(0, 50, 100));
		FuzzyLib.FuzzyTerm highRank = rankFLV.AddFuzzySet("high", FuzzyLib.FuzzySet.CreateRightShoulderSet(50, 75, 100));
		FuzzyLib.FuzzyVariable distanceFLV = threateningFuzzyModule.CreateFLV("Distance");
		FuzzyLib.FuzzyTerm closeToVL = distanceFLV.AddFuzzySet("low", FuzzyLib.FuzzySet.CreateLeftShoulderSet(0, 300, 600));
		FuzzyLib.FuzzyTerm mediumCloseToVL = distanceFLV.AddFuzzySet("medium", FuzzyLib.FuzzySet.CreateTriangularSet(200, 500, 800));
		FuzzyLib.FuzzyTerm farToVL = distanceFLV.AddFuzzySet("high", FuzzyLib.FuzzySet.CreateRightShoulderSet(300, 600, 800));
		FuzzyLib.FuzzyVariable healthFLV = threateningFuzzyModule.CreateFLV("Health");
		FuzzyLib.FuzzyTerm lowHealth = healthFLV.AddFuzzySet("low", FuzzyLib.FuzzySet.CreateLeftShoulderSet(0, .2f, .3f));
		FuzzyLib.FuzzyTerm mediumHealth = healthFLV.AddFuzzySet("medium", FuzzyLib.FuzzySet.CreateTriangularSet(.25f, .5f, .75f));
		FuzzyLib.FuzzyTerm highHealth = healthFLV.AddFuzzySet("high", FuzzyLib.FuzzySet.CreateRightShoulderSet(.70f, .8f, 1f));
		// Each location gets an in-line triangle centred on its lateral coordinate, plus or minus
		// the collider radius, and a forward-distance shoulder placed by attack direction. The two
		// are ANDed, and all locations are ORed into one high-rank rule, so a unit in line with
		// and near any location ranks high.
		FuzzyLib.FuzzyTerm[] vlTerms = new FuzzyLib.FuzzyTerm[victoryLocations.Length];
		int index = 0;
		foreach (VictoryLocation victoryLocation in victoryLocations) {
			SphereCollider vlCollider = (SphereCollider) victoryLocation.collider;
			Vector3 vlPos = victoryLocation.transform.position;
			// On East/West maps x and z are swapped, so .x is always the lateral coordinate and .y
			// the forward one, matching unitPos in RankThreatening.
			Vector2 vlMapPos = matchData.mapDirection == MapDirection.North || matchData.mapDirection == MapDirection.South
				? new Vector2(vlPos.x, vlPos.z)
				: new Vector2(vlPos.z, vlPos.x);
			FuzzyLib.FuzzyVariable vlInlineFLV = threateningFuzzyModule.CreateFLV("VP" + victoryLocation.id + "inline");
			FuzzyLib.FuzzyTerm closeToVPInline = vlInlineFLV.AddFuzzySet("close",
			                                                             FuzzyLib.FuzzySet.CreateTriangularSet(vlMapPos.x - vlCollider.radius,
				                                                             vlMapPos.x,
				                                                             vlMapPos.x + vlCollider.radius));
			FuzzyLib.FuzzyVariable vlDistanceFLV = threateningFuzzyModule.CreateFLV("VP" + victoryLocation.id + "distance");
			if (playerData.direction == AttackDirection.South) {
				FuzzyLib.FuzzyTerm closeToVPDistance = vlDistanceFLV.AddFuzzySet("close",
				                                                                 FuzzyLib.FuzzySet.CreateRightShoulderSet(vlMapPos.y - vlCollider.radius - 300, vlMapPos.y - vlCollider.radius - 100, vlMapPos.y));
				vlTerms[index++] = new FuzzyLib.FuzzyOperatorAND(closeToVPInline, closeToVPDistance);
			} else {
				FuzzyLib.FuzzyTerm closeToVPDistance = vlDistanceFLV.AddFuzzySet("close",
				                                                                 FuzzyLib.FuzzySet.CreateLeftShoulderSet(vlMapPos.y, vlMapPos.y + vlCollider.radius + 100, vlMapPos.y + vlCollider.radius + 300));
				vlTerms[index++] = new FuzzyLib.FuzzyOperatorAND(closeToVPInline, closeToVPDistance);
			}
		}
		threateningFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorOR(vlTerms), highRank);
		threateningFuzzyModule.AddRule(lowHealth, lowRank);
		threateningFuzzyModule.AddRule(mediumHealth, lowRank);
		threateningFuzzyModule.AddRule(highHealth, mediumRank);
		// The two attack directions differ only in the far-distance rule: far units rank low for
		// South and medium otherwise.
		if (playerData.direction == AttackDirection.South) {
			threateningFuzzyModule.AddRule(farToVL, lowRank);
			threateningFuzzyModule.AddRule(mediumCloseToVL, mediumRank);
			threateningFuzzyModule.AddRule(closeToVL, highRank);
		} else {
			threateningFuzzyModule.AddRule(farToVL, mediumRank);
			threateningFuzzyModule.AddRule(mediumCloseToVL, mediumRank);
			threateningFuzzyModule.AddRule(closeToVL, highRank);
		}
	}

	float RankThreatening(BaseUnit unit) {
		threateningFuzzyModule.Fuzzify("Health", (float) unit.health / (float) unit.unitDefinition.health);
		float distance = matchData.mapDirection == MapDirection.North || matchData.mapDirection == MapDirection.South
			? unit.transform.position.z : unit.transform.position.x;
		// Distance is measured from a line at +400 for South and -400 otherwise. Example: South
		// with a forward coordinate of 100 gives |400 - 100| = 300.
		distance = playerData.direction == AttackDirection.South
			? Mathf.Abs(400f - distance) : Mathf.Abs(distance + 400f);
		threateningFuzzyModule.Fuzzify("Distance", distance);
		Vector2 unitPos = matchData.mapDirection == MapDirection.North || matchData.mapDirection == MapDirection.South
			? new Vector2(unit.transform.position.x, unit.transform.position.z)
			: new Vector2(unit.transform.position.z, unit.transform.position.x);
		foreach (VictoryLocation victoryLocation in victoryLocations) {
			threateningFuzzyModule.Fuzzify("VP" + victoryLocation.id + "inline", unitPos.x);
			threateningFuzzyModule.Fuzzify("VP" + victoryLocation.id + "distance", unitPos.y);
		}
		float rank = threateningFuzzyModule.DeFuzzify("Rank", FuzzyLib.DefuzzifyMethod.CENTROID);
		return rank;
	}

	// UnitDef against each other

	float RankUnitAgainstUnitDef(BaseUnit enemy, UnitDefinition own) {
		float damageToOtherUnitAdjusted = enemy.unitDefinition.targettype == TargetType.Soft ?
			own.damagevssofttarget : own.damagevshardtarget;

		float damageToOwnUnitAdjusted = own.targettype == TargetType.Soft ?
			enemy.unitDefinition.damagevssofttarget : enemy.unitDefinition.damagevshardtarget;

		float ownUnitEffectivePower = enemy.unitDefinition.health / (damageToOtherUnitAdjusted *
			own.rofrateoffirepersecond);

		float otherUnitEffectivePower = own.health / (damageToOwnUnitAdjusted * enemy.unitDefinition.rofrateoffirepersecond);

		// Only the current health of the enemy argument is used; the own side is a definition and
		// is taken at full health.
		float otherHealthRatio = (float) enemy.health / (float) enemy.unitDefinition.health;
		// Each side's range is chosen by the opposing side's target type, as the damage values
		// above are.
		float ownRange = enemy.unitDefinition.targettype == TargetType.Soft ? own.rangesoftmax : own.rangehardmax;
		float otherRange = own.targettype == TargetType.Soft ? enemy.unitDefinition.rangesoftmax : enemy.unitDefinition.rangehardmax;

		rankAgainstFuzzyModule.Fuzzify("own effective power", ownUnitEffectivePower);
		rankAgainstFuzzyModule.Fuzzify("enemy effective power", otherUnitEffectivePower);
		rankAgainstFuzzyModule.Fuzzify("health", otherHealthRatio);
		rankAgainstFuzzyModule.Fuzzify("own range", ownRange);
		rankAgainstFuzzyModule.Fuzzify("enemy range", otherRange);
		float rank = rankAgainstFuzzyModule.DeFuzzify("Rank", FuzzyLib.DefuzzifyMethod.CENTROID);
		return rank;
	}

	/// <summary>
	/// Power inputs are times, so "high" power sits near zero and "low" stretches up to 190. Ranges
	/// run from 0 to 40 and health from 0 to 1. The rules combine power, range and enemy health
	/// into a Rank from 0 to 100.
	/// </summary>
	void SetupRankAgainst() {
		rankAgainstFuzzyModule = new FuzzyLib.FuzzyModule();
		// own stats
		FuzzyLib.FuzzyVariable ownPowerFLV = rankAgainstFuzzyModule.CreateFLV("own effective power");
		FuzzyLib.FuzzyTerm strongestPower = ownPowerFLV.AddFuzzySet("high", FuzzyLib.FuzzySet.CreateLeftShoulderSet(0, 5, 20));
		FuzzyLib.FuzzyTerm mediumPower = ownPowerFLV.AddFuzzySet("medium", FuzzyLib.FuzzySet.CreateTriangularSet(16, 18, 19));
		FuzzyLib.FuzzyTerm weakestPower = ownPowerFLV.AddFuzzySet("low", FuzzyLib.FuzzySet.CreateRightShoulderSet(18, 20, 190));
		FuzzyLib.FuzzyVariable otherPowerFLV = rankAgainstFuzzyModule.CreateFLV("enemy effective power");
		FuzzyLib.FuzzyTerm strongestOtherPower = otherPowerFLV.AddFuzzySet("high", FuzzyLib.FuzzySet.CreateLeftShoulderSet(0, 5, 20));
		FuzzyLib.FuzzyTerm mediumOtherPower = otherPowerFLV.AddFuzzySet("medium", FuzzyLib.FuzzySet.CreateTriangularSet(16, 18, 19));
		FuzzyLib.FuzzyTerm weakestOtherPower = otherPowerFLV.AddFuzzySet("low", FuzzyLib.FuzzySet.CreateRightShoulderSet(18, 20, 190));
		FuzzyLib.FuzzyVariable healthFLV = rankAgainstFuzzyModule.CreateFLV("health");
		FuzzyLib.FuzzyTerm lowHealth = healthFLV.AddFuzzySet("low", FuzzyLib.FuzzySet.CreateLeftShoulderSet(0, .2f, .3f));
		FuzzyLib.FuzzyTerm mediumHealth = healthFLV.AddFuzzySet("medium", FuzzyLib.FuzzySet.CreateTriangularSet(.25f, .5f, .75f));
		FuzzyLib.FuzzyTerm highHealth = healthFLV.AddFuzzySet("high", FuzzyLib.FuzzySet.CreateRightShoulderSet(.70f, .8f, 1f));
		FuzzyLib.FuzzyVariable ownRangeFLV = rankAgainstFuzzyModule.CreateFLV("own range");
		FuzzyLib.FuzzyTerm lowOwnRange = ownRangeFLV.AddFuzzySet("low", FuzzyLib.FuzzySet.CreateLeftShoulderSet(0, 10, 20));
		FuzzyLib.FuzzyTerm mediumOwnRange = ownRangeFLV.AddFuzzySet("medium", FuzzyLib.FuzzySet.CreateTriangularSet(10, 20, 30));
		FuzzyLib.FuzzyTerm highOwnRange = ownRangeFLV.AddFuzzySet("high", FuzzyLib.FuzzySet.CreateRightShoulderSet(20, 30, 40));
		FuzzyLib.FuzzyVariable otherRangeFLV = rankAgainstFuzzyModule.CreateFLV("enemy range");
		FuzzyLib.FuzzyTerm lowOtherRange = otherRangeFLV.AddFuzzySet("low", FuzzyLib.FuzzySet.CreateLeftShoulderSet(0, 10, 20));
		FuzzyLib.FuzzyTerm mediumOtherRange = otherRangeFLV.AddFuzzySet("medium", FuzzyLib.FuzzySet.CreateTriangularSet(10, 20, 30));
		FuzzyLib.FuzzyTerm highOtherRange = otherRangeFLV.AddFuzzySet("high", FuzzyLib.FuzzySet.CreateRightShoulderSet(20, 30, 40));
		FuzzyLib.FuzzyVariable rankFLV = rankAgainstFuzzyModule.CreateFLV("Rank");
		FuzzyLib.FuzzyTerm lowRank = rankFLV.AddFuzzySet("low", FuzzyLib.FuzzySet.CreateLeftShoulderSet(0, 0, 50));
		FuzzyLib.FuzzyTerm mediumRank = rankFLV.AddFuzzySet("medium", FuzzyLib.FuzzySet.CreateTriangularSet(0, 50, 100));
		FuzzyLib.FuzzyTerm highRank = rankFLV.AddFuzzySet("high", FuzzyLib.FuzzySet.CreateRightShoulderSet(50, 100, 100));
		// rules
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(mediumPower, weakestOtherPower), mediumRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(strongestPower, weakestOtherPower), highRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(mediumPower,
		                                                             new FuzzyLib.FuzzyOperatorOR(mediumOtherPower, strongestOtherPower)), lowRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(strongestPower,
		                                                             new FuzzyLib.FuzzyOperatorOR(mediumOtherPower, strongestOtherPower)), mediumRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(highOwnRange,
		                                                             new FuzzyLib.FuzzyOperatorOR(lowOtherRange, mediumOtherRange)), highRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(highOtherRange,
		                                                             new FuzzyLib.FuzzyOperatorOR(lowOwnRange, mediumOwnRange)), lowRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(mediumOwnRange,
		                                                             new FuzzyLib.FuzzyOperatorOR(lowOtherRange, mediumOtherRange)), lowRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(mediumOtherRange,
		                                                             new FuzzyLib.FuzzyOperatorOR(lowOwnRange, mediumOwnRange)), lowRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(new FuzzyLib.FuzzyOperatorOR(mediumPower, strongestPower), lowHealth, new FuzzyLib.FuzzyOperatorOR(mediumOtherPower, weakestOtherPower)), mediumRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(new FuzzyLib.FuzzyOperatorOR(mediumPower, strongestPower), mediumHealth, weakestOtherPower), highRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(new FuzzyLib.FuzzyOperatorOR(mediumPower, strongestPower), highHealth, mediumOtherPower), lowRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(strongestPower,
		                                                             new FuzzyLib.FuzzyOperatorOR(lowHealth, mediumHealth), strongestPower), mediumRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(mediumPower,
		                                                             new FuzzyLib.FuzzyOperatorOR(lowHealth, mediumHealth), mediumOtherPower), mediumRank);
		rankAgainstFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorAND(weakestPower,
		                                                             new FuzzyLib.FuzzyOperatorOR(lowHealth, mediumHealth), weakestOtherPower), mediumRank);
	}

	// Ranking for charges

	float RankCharge(BaseUnit unit) {
		rankChargeFuzzyModule.Fuzzify("Speed", unit.movement);
		float distance = matchData.mapDirection == MapDirection.North || matchData.mapDirection == MapDirection.South ? unit.transform.position.x : unit.transform.position.z;
		foreach (VictoryLocation victoryLocation in victoryLocations) {
			rankChargeFuzzyModule.Fuzzify("VP" + victoryLocation.id + "inline", distance);
		}
		float rank = rankChargeFuzzyModule.DeFuzzify("Rank", FuzzyLib.DefuzzifyMethod.CENTROID);
		return rank;
	}

	/// <summary>
	/// Speed sets span 1 to 2. One in-line triangle per location, the location's lateral coordinate
	/// plus or minus its radius, is ORed into a high-rank rule. Slow maps to high, medium to medium
	/// and fast to low rank.
	/// </summary>
	void SetupRankCharge() {
		rankChargeFuzzyModule = new FuzzyLib.FuzzyModule();
		FuzzyLib.FuzzyVariable moveFLV = rankChargeFuzzyModule.CreateFLV("Speed");
		FuzzyLib.FuzzyTerm slow = moveFLV.AddFuzzySet("low", FuzzyLib.FuzzySet.CreateLeftShoulderSet(0, 1f, 1.5f));
		FuzzyLib.FuzzyTerm medium = moveFLV.AddFuzzySet("medium", FuzzyLib.FuzzySet.CreateTriangularSet(1f, 1.5f, 1.5f));
		FuzzyLib.FuzzyTerm fast = moveFLV.AddFuzzySet("high", FuzzyLib.FuzzySet.CreateRightShoulderSet(1f, 1.5f, 2f));
		FuzzyLib.FuzzyTerm[] vlTerms = new FuzzyLib.FuzzyTerm[victoryLocations.Length];
		int index = 0;
		foreach (VictoryLocation victoryLocation in victoryLocations) {
			SphereCollider vlCollider = (SphereCollider) victoryLocation.collider;
			Vector3 vlPos = victoryLocation.transform.position;
			float x = matchData.mapDirection == MapDirection.North || matchData.mapDirection == MapDirection.South ? vlPos.x : vlPos.z;
			FuzzyLib.FuzzyVariable vlFLV = rankChargeFuzzyModule.CreateFLV("VP" + victoryLocation.id + "inline");
			vlTerms[index++] = vlFLV.AddFuzzySet("close", FuzzyLib.FuzzySet.CreateTriangularSet(x - vlCollider.radius, x, x + vlCollider.radius));
		}
		FuzzyLib.FuzzyVariable rankFLV = rankChargeFuzzyModule.CreateFLV("Rank");
		FuzzyLib.FuzzyTerm lowRank = rankFLV.AddFuzzySet("low", FuzzyLib.FuzzySet.CreateLeftShoulderSet(0, 0, 50));
		FuzzyLib.FuzzyTerm mediumRank = rankFLV.AddFuzzySet("medium", FuzzyLib.FuzzySet.CreateTriangularSet(0, 50, 100));
		FuzzyLib.FuzzyTerm highRank = rankFLV.AddFuzzySet("high", FuzzyLib.FuzzySet.CreateRightShoulderSet(50, 100, 100));
		rankChargeFuzzyModule.AddRule(new FuzzyLib.FuzzyOperatorOR(vlTerms), highRank);
		rankChargeFuzzyModule.AddRule(slow, highRank);
		rankChargeFuzzyModule.AddRule(medium, mediumRank);
		rankChargeFuzzyModule.AddRule(fast, lowRank);
	}

}
