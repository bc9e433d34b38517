using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stationary AI class manages the attack of it's associated StationaryUnit prefab.
/// 
/// The attack consists of a soft and hard component, chosen by the target type of the enemy.
/// 
/// The AI is relatively simple: rely on the underlying StationaryUnit class to do all the management work and all AI does
/// is query the needed information that is there to check basic rules.
/// 
/// { State:Dead }
/// Upon detecting that the unit has been destroyed tell this to the StationaryUnit component.
/// 
/// { State:Idle }
/// Switch to seeking.
/// 
/// { State:Seeking }
/// Obtain an array of all colliders of other players' units within maximum range.
/// Pick the nearest soft and hard enemies beyond the minimum range, or random ones when giving cover fire.
/// As soon as any target is found switch to fighting.
///
/// { State:Fighting }
/// Constantly check that the targets are within the weapon range and alive.
/// Based on value of weapon ROF, attack the soft and hard targets.
/// Hard units do not automatically attempt attack soft units and vice-versa.
/// </summary>
/// <remarks>
/// Summary of relevant variables for weapons system:
/// 
/// - ROF = number of times the weapon can fire per second
/// </remarks>
[RequireComponent( typeof( StationaryUnit ) )]
public sealed class StationaryAI : MonoBehaviour, IAI
{
	/// <summary>
	/// The time to wait until initiating a new soft attack sequence
	/// </summary>
	private float aiSoftAttackTimer = 0;
	
	/// <summary>
	/// The time to wait until initiating a new hard attack sequence
	/// </summary>
	private float aiHardAttackTimer = 0;
	
	/// <summary>
	/// The soft target to attack
	/// </summary>
	private BaseUnit aiSoftTarget = null;

	/// <summary>
	/// The hard target to attack
	/// </summary>
	private BaseUnit aiHardTarget = null;
	
	/// <summary>
	/// The unit corresponding to this AI
	/// </summary>
	private StationaryUnit unit = null;
	
	/// <summary>
	/// The game controller for layers mask query
	/// </summary>
	private GameController gameController = null;

	/// <summary>
	/// Called once when the object initializes
	/// </summary>
	/// <remarks>Initializes private variables</remarks>
	private void Start()
	{
		// The unit component is required on the same object, so this lookup finds it; every later
		// turn reads unit data through it.
		this.unit = this.GetComponent<StationaryUnit>();
		// Needs exactly one object tagged GameController in the scene with a GameController
		// component, or this line throws when the AI starts.
		this.gameController = GameObject.FindGameObjectWithTag( "GameController" ).GetComponent( typeof( GameController ) ) as GameController;
		// The field already starts at Idle, so this assignment is a no-op for the setter and
		// InitState does not run here.
		this.State = StationaryUnit.StationaryState.Idle;
	}

	/// <param name="realTurnLength">
	/// A <see cref="System.Single"/> by which the attack timers are decreased.
	/// </param>
	/// <param name="turnLength">
	/// A <see cref="System.Single"/> representing the length of a turn
	/// </param>
	public void ProcessTurn( float realTurnLength, float turnLength )
	{
		PlayerData playerData = this.unit.playerData;
		UnitDefinition unitDefinition = this.unit.unitDefinition;
		
		// A fresh state record is built every turn and always sent through RaiseOnUpdate at the
		// end, whatever branch runs.
		UnitState unitState = new UnitState();
		unitState.health = this.unit.health;
		// Positions are stored as tenths of a world unit in a short, so 12.37 becomes 123;
		// coordinates beyond about 3276.7 overflow the cast.
		unitState.wx = ( short )( this.transform.position.x * 10 );
		unitState.wy = ( short )( this.transform.position.y * 10 );
		unitState.wz = ( short )( this.transform.position.z * 10 );

		if( this.State == StationaryUnit.StationaryState.Idle )
		{
			// Idle only lasts one turn, so a unit that loses its targets re-seeks on the next
			// turn.
			this.State = StationaryUnit.StationaryState.Seeking;
		}
		else if( this.State == StationaryUnit.StationaryState.Seeking )
		{
			// Collider layer mask excludes the layer of this unit's own player
			int unitMask = this.gameController.unitLayersMask ^ ( 1 << playerData.layer );

			// Range maximum is either hard/soft and it is the bigger one of the two so as to catch units only within the greater value
			float rangeMax = Mathf.Max( unitDefinition.rangehardmax, unitDefinition.rangesoftmax );

			// Find all overlaps within the radius of the current position times 10
			Collider[] colliders = Physics.OverlapSphere( this.transform.position, rangeMax * 10, unitMask );

			// Candidate distances start at each maximum range, so only units within range can
			// replace them and the nearest one wins.
			BaseUnit nearestHard = null, nearestSoft = null;
			float nearestHardDistance = unitDefinition.rangehardmax, nearestSoftDistance = unitDefinition.rangesoftmax;
			List<BaseUnit> softCandidates = new List<BaseUnit>();
			List<BaseUnit> hardCandidates = new List<BaseUnit>();

			// Iterate the colliders checking what they are and whether worth considering
			for( int c = 0; c < colliders.Length; ++c )
			{
				Collider cc = colliders[c];

				// The own collider is skipped in case the unit's layer is part of the mask.
				if( cc.gameObject == this.gameObject )
				{
					continue;
				}

				// A general unit
				BaseUnit u = cc.GetComponent<BaseUnit>();

				// Calculate the distance to the enemy squad that we are iterating within
				float ds = Vector3.Distance( this.transform.position, cc.transform.position ) * 0.1f;

				// Initialize values via class type (note the minimum distances to apply on weapon fire)
				if( u.unitDefinition.targettype == TargetType.Hard )
				{
					// The minimum range is exclusive here but inclusive in the Fighting check, so
					// a target at exactly the minimum is never picked yet would be kept.
					if( u.alive && ds > unitDefinition.rangehardmin && ds <= nearestHardDistance )
					{
						// Under cover fire every unit in range is collected and one is picked at
						// random later, instead of the nearest.
						if( this.unit.coverFire )
						{
							hardCandidates.Add( u );
						}
						else
						{
							nearestHardDistance = ds;
							nearestHard = u;
						}
					}
				}
				else
				{
					if( u.alive && ds > unitDefinition.rangesoftmin && ds <= nearestSoftDistance )
					{
						if( this.unit.coverFire )
						{
							softCandidates.Add( u );
						}
						else
						{
							nearestSoftDistance = ds;
							nearestSoft = u;
						}
					}
				}
			}

			// With cover fire and no candidates the old targets are kept, since nothing is
			// assigned.
			if( this.unit.coverFire )
			{
				if( softCandidates.Count > 0 )
				{
					// The integer Random.Range excludes the upper bound, so the index is always
					// valid.
					this.aiSoftTarget = softCandidates[Random.Range( 0, softCandidates.Count )];
				}

				if( hardCandidates.Count > 0 )
				{
					this.aiHardTarget = hardCandidates[Random.Range( 0, hardCandidates.Count )];
				}
			}
			else
			{
				// Without cover fire the targets are replaced even when null, which clears stale
				// targets.
				this.aiSoftTarget = nearestSoft;
				this.aiHardTarget = nearestHard;
			}

			// Continue to fighting to any enemy for either soft or hard
			if( this.aiSoftTarget != null || this.aiHardTarget != null )
			{
				this.State = StationaryUnit.StationaryState.Fighting;
			}
		}
		else if( this.State == StationaryUnit.StationaryState.Fighting && !this.unit.firingHalt )
		{
			// Decrement timers
			this.aiSoftAttackTimer -= realTurnLength;
			// Both timers are only reduced while fighting and not halted, so a halted unit keeps
			// its remaining wait.
			this.aiHardAttackTimer -= realTurnLength;

			// Return to idle to re-seek when no target is left alive
			if( this.aiSoftTarget == null || !this.aiSoftTarget.alive )
			{
				if( this.aiHardTarget == null || !this.aiHardTarget.alive )
				{
					// Going to Idle here does not skip the rest of the turn; the range checks and
					// attacks below still run this turn.
					this.State = StationaryUnit.StationaryState.Idle;
				}
			}

			// Remove targets that are dead or not within proper range
			if( this.aiSoftTarget != null )
			{
				// Calculate the distance to the soft target
				float ds = Vector3.Distance( this.transform.position, this.aiSoftTarget.transform.position ) * 0.1f;

				// Drop the target when dead or outside the weapon range
				if( !this.aiSoftTarget.alive || ds < unitDefinition.rangesoftmin || ds > unitDefinition.rangesoftmax )
				{
					this.aiSoftTarget = null;
				}
			}
			if( this.aiHardTarget != null )
			{
				// Calculate the distance to the hard target
				float ds = Vector3.Distance( this.transform.position, this.aiHardTarget.transform.position ) * 0.1f;

				// Drop the target when dead or outside the weapon range
				if( !this.aiHardTarget.alive || ds < unitDefinition.rangehardmin || ds > unitDefinition.rangehardmax )
				{
					this.aiHardTarget = null;
				}
			}

			// Each timer adds one interval instead of resetting, so leftover time carries over;
			// with 2 shots per second, a timer at -0.1 becomes 0.4.
			if( this.aiSoftAttackTimer <= 0 )
			{
				// A rate of zero gives an infinite interval, so the timer never reaches zero
				// again.
				this.aiSoftAttackTimer += 1.0F / this.unit.rofrateoffirepersecond;

				if( this.aiSoftTarget != null )
				{
					unit.RaiseOnAttack( this.aiSoftTarget );
				}

				if( this.unit.coverFire )
				{
					// Under cover fire each shot sends the unit back to seek, so a new random
					// target is picked before the next shot.
					this.State = StationaryUnit.StationaryState.Seeking;
				}
			}
			
			if( this.aiHardAttackTimer <= 0 )
			{
				this.aiHardAttackTimer += 1.0F / this.unit.rofrateoffirepersecond;

				if( this.aiHardTarget != null )
				{
					unit.RaiseOnAttack( this.aiHardTarget );
				}
				
				if( this.unit.coverFire )
				{
					this.State = StationaryUnit.StationaryState.Seeking;
				}
			}
		}
		else if( this.State == StationaryUnit.StationaryState.Dead )
		{
			// RaiseOnDestroyed is raised on every turn spent in Dead, not only once.
			this.unit.RaiseOnDestroyed();
		}

		// Mark the unit dead once it is no longer alive
		if( !this.unit.alive )
		{
			// Checked after the state branches, so a unit that dies still finishes this turn's
			// actions and is destroyed from the next turn on.
			this.State = StationaryUnit.StationaryState.Dead;
		}
		
		// ushort.MaxValue means no target in the sent state, so no unit can use that id.
		unitState.softtarget = this.aiSoftTarget != null ? this.aiSoftTarget.id : ushort.MaxValue;
		unitState.hardtarget = this.aiHardTarget != null ? this.aiHardTarget.id : ushort.MaxValue;
		// The state enum is sent as a byte, so its values must stay below 256.
		unitState.state = ( byte )this.State;

		this.unit.RaiseOnUpdate( unitState );
	}
	
	#region state
	
	private StationaryUnit.StationaryState _state = StationaryUnit.StationaryState.Idle;

	private StationaryUnit.StationaryState State {
		
		get { return this._state; }
		
		set {
			
			// Setting the same state again does nothing, so the attack timers are not reset on a
			// repeated Fighting.
			if( this._state == value )
			{
				return;
			}
			
			this.ClearState();
			
			this._state = value;
			
			this.InitState();
		}
	}
	
	private void InitState()
	{
		switch( this.State )
		{
		case StationaryUnit.StationaryState.Idle:
			break;
		case StationaryUnit.StationaryState.Seeking:
			break;
		case StationaryUnit.StationaryState.Fighting:
			// Entering Fighting waits one full interval before the first shot instead of firing at
			// once.
			this.aiSoftAttackTimer = 1.0F / this.unit.rofrateoffirepersecond;
			this.aiHardAttackTimer = 1.0F / this.unit.rofrateoffirepersecond;
			break;
		case StationaryUnit.StationaryState.Dead:
			break;
		}
	}
	
	private void ClearState()
	{
		switch( this.State )
		{
		case StationaryUnit.StationaryState.Idle:
			break;
		case StationaryUnit.StationaryState.Seeking:
			break;
		case StationaryUnit.StationaryState.Fighting:
			break;
		case StationaryUnit.StationaryState.Dead:
			break;
		}
	}
	
	#endregion
}
