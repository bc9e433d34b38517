/*
 * Drives a wheeled unit on a rigidbody that advances along its player's map direction, aims a
 * turret or its whole hull at a target, and fires soft and hard weapons on timers.
 * ProcessUnitState sets targets and State, and the State setter runs InitState for entry actions
 * such as resetting timers, recording stopPosition or starting the death sequence. FixedUpdate
 * drops stale blockers, steers the wheels toward the spawn lane, drives or freezes the body
 * depending on state, and turns the hull toward targets when there is no turret. Collision
 * callbacks feed it the grounded flag and the list of PlayerUnit-tagged bodies ahead. Update turns
 * the turret and fires, adding recoil force for hard shots.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

[AddComponentMenu("Evtabex/Units/Vehicle")]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public sealed class VehicleUnit : BaseUnit
{
	public enum VehicleState : byte
	{
		Idle,
		Seeking,
		Fighting,
		Dead
	}

    public GameObject softHitEffectPrefab;
    public GameObject hardHitEffectPrefab;
    public GameObject weaponHardEffectPrefab;
    public GameObject weaponSoftEffectPrefab;
	public GameObject destroyedSmokeEffectPrefab;

    GameController gameController;

	float softAttackTimer;
	float hardAttackTimer;
	BaseUnit softTarget;
	BaseUnit hardTarget;
	/// <summary>
	/// Set by OnCollisionStay and cleared at the end of FixedUpdate, so FixedUpdate sees only
	/// contacts reported since its previous run.
	/// </summary>
	bool grounded = false;
    /// <summary>
    /// Local centre of mass given to the rigidbody in Start, 5 units below the body origin.
    /// </summary>
    public Vector3 centerOfMass = new Vector3( 0, -5, 0 );

    // Effects
    IFX weaponSoftFX;
    IFX weaponHardFX;
    IFX softHitFX;
    IFX hardHitFX;
    IFX destroyedSmokeFX;

	Transform turret;
	Quaternion turretRotationIdentity;

	/// <summary>
	/// Hull rotation at start with the map rotation removed; reapplied when the hull turns to face
	/// a target.
	/// </summary>
	Quaternion hullRotationIdentity;

	Quaternion inverseMapRotation;

	/// <summary>
	/// Direction of travel on the map for this player; the lane for steering and the reference for
	/// telling whether a collision is ahead or behind.
	/// </summary>
	Vector3 moveDirectionVector;
	/// <summary>
	/// Start of the lane; FixedUpdate steers back toward the line through this point along
	/// moveDirectionVector.
	/// </summary>
	Vector3 spawnPosition;
	/// <summary>
	/// Holds the wheel colliders at the Left/Back and Right/Back paths; FixedUpdate turns their
	/// transforms toward the lane target.
	/// </summary>
	WheelCollider[] frontWheels;
	/// <summary>
	/// Point the vehicle is pinned to while aiming its hull outside assault; set on entering
	/// Fighting, whenever movementHalt is set, and every physics step during assault.
	/// </summary>
	Vector3 stopPosition;
    CameraShake cameraShake;
	/// <summary>
	/// PlayerUnit-tagged colliders ahead of the vehicle that currently block its movement.
	/// </summary>
	List<Collider> colliders;

    protected override void Start()
    {
        base.Start();

        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        gameObject.layer = playerData.layer;

		spawnPosition = transform.position;
		frontWheels = new WheelCollider[2];
		// These child paths must exist; Find returns null otherwise and the GetComponent call
		// throws.
		frontWheels[0] = transform.Find("Visual/Wheels/Left/Back").GetComponent<WheelCollider>();
		frontWheels[1] = transform.Find("Visual/Wheels/Right/Back").GetComponent<WheelCollider>();

        SetupEffects();

		inverseMapRotation = Quaternion.Inverse(DirectionUtil.GetRotation(playerData.direction, mapDirection));

		turret = transform.FindInChildren("turret");
		if (turret != null)
		{
			turretRotationIdentity = inverseMapRotation * turret.localRotation;
		}

		// Taken from the rigidbody, the rotation that physics updates.
		hullRotationIdentity = inverseMapRotation * rigidbody.rotation;

		moveDirectionVector = DirectionUtil.GetVector(playerData.direction, mapDirection);

		colliders = new List<Collider>();

		rigidbody.useGravity = true;
		rigidbody.centerOfMass = centerOfMass;
		
		cameraShake = Camera.main.GetComponent<CameraShake>();

		// The state field already starts at Idle, where the setter would see no change.
		InitState();
    }

    void SetupEffects()
    {
        // Weapon effects
        if (weaponSoftEffectPrefab != null)
        {
            GameObject tmp = Instantiate(weaponSoftEffectPrefab) as GameObject;
            tmp.transform.parent = transform.FindInChildren("weaponSoftFX");
            tmp.transform.Reset();
            weaponSoftFX = tmp.GetComponent(typeof(IFX)) as IFX;
        }
        if (weaponHardEffectPrefab != null)
        {
            GameObject tmp = Instantiate(weaponHardEffectPrefab) as GameObject;
            tmp.transform.parent = transform.FindInChildren("weaponHardFX");
            tmp.transform.Reset();
            weaponHardFX = tmp.GetComponent(typeof(IFX)) as IFX;
        }

		// Destoryed smoke
		if (destroyedSmokeEffectPrefab != null)
		{
			GameObject tmp = Instantiate(destroyedSmokeEffectPrefab) as GameObject;
			tmp.transform.parent = transform.FindInChildren("destroyedSmokeFX");
			tmp.transform.Reset();
			destroyedSmokeFX = tmp.GetComponent(typeof(IFX)) as IFX;
		}

        // Target effects
        if (softHitEffectPrefab != null)
        {
            GameObject tmp = Instantiate(softHitEffectPrefab) as GameObject;
            tmp.transform.parent = transform;
            softHitFX = tmp.GetComponent(typeof(IFX)) as IFX;
        }
        if (hardHitEffectPrefab != null)
        {
            GameObject tmp = Instantiate(hardHitEffectPrefab) as GameObject;
            tmp.transform.parent = transform;
            hardHitFX = tmp.GetComponent(typeof(IFX)) as IFX;
        }
    }

    public void showWeaponSoftEffect()
    {
        weaponSoftFX.Play();
        cameraShake.DoShake(1.0f);
    }
    public void showWeaponHardEffect()
    {
        weaponHardFX.Play();
        cameraShake.DoShake(3.0f);
    }
	public void showDestroyedSmokeEffect()
	{
		if(destroyedSmokeEffectPrefab == null) return;

		destroyedSmokeFX.Play();
	}

	/// <summary>
	/// Pausing stops the body and freezes X and Z, leaving Y and rotation free. Velocities are only
	/// zeroed on a non-kinematic body, and a dead vehicle is kinematic.
	/// </summary>
	protected override void OnPauseGame()
	{
		base.OnPauseGame();

		if (!rigidbody.isKinematic)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
		rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
	}

	protected override void OnResumeGame()
	{
		base.OnResumeGame();

		// Resume clears every constraint; FixedUpdate reapplies the freeze whenever the vehicle
		// should stand still.
		rigidbody.constraints = RigidbodyConstraints.None;
	}

	void FixedUpdate()
    {
		if (paused)
        {
            return;
        }

		// Flush old colliders
		for (int i = colliders.Count - 1; i >= 0; --i)
		{
			// The loop runs from the end so RemoveAt doesn't shift unvisited entries. A blocker is
			// dropped once destroyed, by Unity's null check, or once it lies behind the current
			// direction of travel.
			Collider collider = colliders[i];
			
			if (collider == null)
			{
				colliders.RemoveAt(i);
				continue;
			}
			
			Vector3 diff = collider.transform.position - rigidbody.position;
			
			Vector3 actualMoveDirectionVector = moveDirectionVector * (movementReverse ? -1.0f : 1.0f);
			// Example: travelling +Z with a blocker at offset (0,0,-3) gives a dot product of -3,
			// so the blocker counts as behind and is dropped.
			if (Vector3.Dot(actualMoveDirectionVector, diff) < 0.0f)
			{
				colliders.RemoveAt(i);
			}
		}
		
		// Any blocker left ahead stops forward driving and steering torque for this step.
		bool collisionAvoid = colliders.Count > 0;
        
        // Wheel direction
        Vector3 relativeDirection;
        {
			// Projects the offset from spawn onto the lane to find the nearest lane point, then
			// looks 20 units further along it. Example: spawn at the origin, lane +Z, body at
			// (4,0,30) gives snapTarget (0,0,50) and relativeDirection (-4,0,20), pointing back
			// toward the lane.
			Vector3 snapTarget = spawnPosition + Vector3.Project(rigidbody.position - spawnPosition, moveDirectionVector) + moveDirectionVector * 20.0f;
			
			relativeDirection = snapTarget - rigidbody.position;
			relativeDirection.y = 0;
            
            // The wheel rotation is assigned directly as a local rotation, after the map rotation
            // is removed from the world look direction.
            Quaternion directionRotation = inverseMapRotation * Quaternion.LookRotation(relativeDirection, Vector3.up);
            frontWheels[0].transform.localRotation = directionRotation;
            frontWheels[1].transform.localRotation = directionRotation;
        }

		// Driving, freezing and hull aiming all depend on a contact from the previous physics
		// step; while airborne the body is left unconstrained.
		if (grounded)
		{
			// Moving
			if ((State == VehicleState.Seeking || assault)
				&& !movementHalt
				&& !collisionAvoid)
			{
                // Driving happens when seeking or in assault, unless halted or blocked. Applying
                // the velocity difference as VelocityChange brings the body to 10 times movement
                // units per second along its forward axis in one step, reversed when
                // movementReverse is set.
                rigidbody.constraints =  RigidbodyConstraints.None;

				Vector3 targetvelocity = transform.forward * (movementReverse ? -10.0f : 10.0f) * movement;
				rigidbody.AddForce(targetvelocity - rigidbody.velocity, ForceMode.VelocityChange);
			}
			else
			{
				// Standing still pins X and Z and zeroes velocity on every step, so contact from
				// other bodies can't slide it. Dead is skipped because the body is kinematic by
				// then.
				if (State != VehicleState.Dead)
				{
					rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
					rigidbody.velocity = Vector3.zero;
					rigidbody.angularVelocity = Vector3.zero;
				}
			}
			// Fighting
			if (turret == null && (hardTarget != null || softTarget != null))
			{
				// With no turret the whole hull turns to the hard target first, else the soft one,
				// reapplying the start offset; the turn rate scales with fire rate, as in turret
				// aiming.
				Vector3 targetRelative = Vector3.zero;
				if (hardTarget != null)
				{
					targetRelative = hardTarget.transform.position - transform.position;
				} 
				else if (softTarget != null)
				{
					targetRelative = softTarget.transform.position - transform.position;
				}

				Quaternion targetRotation = Quaternion.LookRotation(targetRelative, transform.up) * hullRotationIdentity;
				rigidbody.rotation = Quaternion.Lerp(rigidbody.rotation, targetRotation, Time.fixedDeltaTime * rofrateoffirepersecond * 10);
				// In assault the vehicle keeps moving and stopPosition follows it; otherwise X and
				// Z are held at stopPosition while Y follows the body so it can still rest on the
				// ground.
				if(assault) 
				{
					stopPosition = rigidbody.position;
				}
				else
				{
					stopPosition.y = rigidbody.position.y;
					rigidbody.position = stopPosition;
				}
			}
			else if (State == VehicleState.Seeking)
			{
				if(!collisionAvoid)
				if(!movementHalt)
				{
					// Seeking with no target: the cross product of the lane and the direction to
					// the lane target gives a torque axis whose size grows with the drift, turning
					// the body back toward the lane, scaled by 0.33.
					Vector3 destinationDirection = relativeDirection.normalized;
					rigidbody.AddRelativeTorque(Vector3.Cross(moveDirectionVector, destinationDirection) * 0.33f, ForceMode.VelocityChange);
				}
			}
		}
		else
		{
			rigidbody.constraints = RigidbodyConstraints.None;
		}

		// Cleared here so the next step sees grounded only if a collision callback sets it again.
		grounded = false;
    }

	/// <summary>
	/// Contact with anything not tagged PlayerUnit counts as ground.
	/// </summary>
	void OnCollisionStay(Collision collisionInfo)
	{
		if(collisionInfo.gameObject.CompareTag("PlayerUnit")) return;

		grounded = true;
	}
	
	/// <summary>
	/// A PlayerUnit body first touched ahead in the current direction of travel becomes a blocker;
	/// one first touched behind is ignored.
	/// </summary>
	void OnCollisionEnter(Collision collisionInfo)
	{
		if(collisionInfo.gameObject.CompareTag("PlayerUnit"))
		{
			Vector3 diff = collisionInfo.transform.position - rigidbody.position;
			
			Vector3 actualMoveDirectionVector = moveDirectionVector * (movementReverse ? -1.0f : 1.0f);
			
			if (Vector3.Dot(actualMoveDirectionVector, diff) > 0.0f)
			{
				colliders.Add(collisionInfo.collider);
			}
		}
	}
	
	/// <summary>
	/// Contact ending removes the blocker; the sweep in FixedUpdate also drops it once it falls
	/// behind.
	/// </summary>
	void OnCollisionExit(Collision collisionInfo)
	{
		if(collisionInfo.gameObject.CompareTag("PlayerUnit"))
		{
			colliders.Remove(collisionInfo.collider);
		}
	}

	/// <summary>
	/// Targets are resolved before State is set, so entry actions and the next Update see them.
	/// </summary>
	public override void ProcessUnitState(UnitState state)
    {
        base.ProcessUnitState(state);

        softTarget = gameController.GetUnitById(state.softtarget);
        hardTarget = gameController.GetUnitById(state.hardtarget);

		State = (VehicleState)state.state;
    }

	protected override void Update()
    {
		base.Update();

		if (paused)
        {
            return;
        }
		if (State == VehicleState.Dead)
        {
            return;
        }

        // Seek
        if (turret != null)
        {
            if (hardTarget != null || softTarget != null)
            {
                Vector3 targetRelative = Vector3.zero;
				// Uses the rigidbody's rotation to bring the target offset into the hull's
				// map-neutral frame.
				Quaternion inverseRotation = Quaternion.Inverse(inverseMapRotation * rigidbody.rotation);
                if (hardTarget != null)
                {
					targetRelative = inverseRotation * (hardTarget.transform.position - turret.position);
                } 
                else if (softTarget != null)
                {
					targetRelative = inverseRotation * (softTarget.transform.position - turret.position);
                }

                targetRelative.y = 0;

                Quaternion rotation = Quaternion.LookRotation(targetRelative, Vector3.up) * turretRotationIdentity;
                turret.localRotation = Quaternion.Lerp(turret.localRotation, rotation, Time.deltaTime * rofrateoffirepersecond * 10);
            }
        }

        // Fighting
        if (State == VehicleState.Fighting)
        {
            if (!firingHalt)
            {
                softAttackTimer -= Time.deltaTime;
                hardAttackTimer -= Time.deltaTime;

                // Fire soft
                if (softAttackTimer <= 0.0)
                {
                    softAttackTimer += 1.0f / rofrateoffirepersecond;

                    if (softTarget != null)
                    {
                        playAnimations("fire soft");
                        showWeaponSoftEffect();

                        Vector3 dir = transform.position - softTarget.transform.position;
                        softHitFX.Play(
                            softTarget.transform.position + Vector3.up * 40.0f,
                            Quaternion.LookRotation(dir)
                        );
                    }
                }

                // Fire hard
                if (hardAttackTimer <= 0.0)
                {
                    hardAttackTimer += 1.0f / rofrateoffirepersecond;

                    if (hardTarget != null)
                    {
                        playAnimations("fire hard");
                        showWeaponHardEffect();
						if (turret != null)
						{
							// Recoil pushes back against the turret's facing at the weapon's mount;
							// this needs the hard weapon effect to exist.
							rigidbody.AddForceAtPosition(-turret.forward * rigidbody.mass * 350, weaponHardFX.transform.position);
						}
						else
						{
							// Without a turret the push goes against the hull's facing at twice
							// the force. Both forces scale with mass, so the resulting change in
							// speed doesn't depend on how heavy the vehicle is.
							rigidbody.AddForceAtPosition(-transform.forward * rigidbody.mass * 700, weaponHardFX.transform.position);
						}

                        Vector3 dir = transform.position - hardTarget.transform.position;
                        hardHitFX.Play(
                            hardTarget.transform.position + Vector3.up * 40.0f,
                            Quaternion.LookRotation(dir)
                        );
                    }
                }
            }
        }
    }

	public BaseUnit SoftTarget
    {
        get 
        { 
            return softTarget; 
        }
    }

	public BaseUnit HardTarget
    {
        get 
        { 
            return hardTarget; 
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.25f);
        // Draws the hard range in blue and the soft range in green while selected in the editor,
        // each range field scaled by 10.
        Gizmos.DrawSphere(transform.position, unitDefinition.rangehardmax * 10);
        Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.25f);
        Gizmos.DrawSphere(transform.position, unitDefinition.rangesoftmax * 10);
    }

	/// <summary>
	/// Every assignment, changed or not, also records the current position as stopPosition, the
	/// point where FixedUpdate holds a non-assault vehicle that is aiming its hull.
	/// </summary>
	public override bool movementHalt
	{
		get
		{
			return base.movementHalt;
		}
		protected set
		{
			base.movementHalt = value;
			stopPosition = rigidbody.position;
		}
	}

    void InitState()
    {
		if (State == VehicleState.Idle)
        {
            playQueuedAnimations("idle");
        }
		else if (State == VehicleState.Seeking)
        {
            playAnimations("run");
        }
		else if (State == VehicleState.Fighting)
        {
            playAnimations("idle");

            softAttackTimer = 1.0f / rofrateoffirepersecond;
            hardAttackTimer = 1.0f / rofrateoffirepersecond;

			// Fighting pins the vehicle where it stood when the state began.
			stopPosition = rigidbody.position;
        }
		else if (State == VehicleState.Dead)
		{
            if(unitStatusIndicator != null) NGUITools.SetActive(unitStatusIndicator.gameObject, false);

            if (lastDamageType == TargetType.Hard)
            {
                playAnimations("die hard");
            }
            else
            {
                playAnimations("die soft");
            }
			showDestroyedSmokeEffect();

			// Death stops the body, makes it kinematic and removes it from collisions before the
			// sink tween moves the transform, so physics and the tween don't pull against each
			// other.
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;

            collider.enabled = false;
			rigidbody.isKinematic = true;
            rigidbody.detectCollisions = false;
			
			HOTween.To(transform, 7.0f, new TweenParms()
			.Prop("position", new Vector3(0, -50, 0), true)
			.Ease(EaseType.EaseInQuint)
			.AutoKill(true)
			);
		}
    }

    void ClearState()
    {
        if (State == VehicleState.Idle)
        {
        }
		else if (State == VehicleState.Seeking)
        {
        }
		else if (State == VehicleState.Fighting)
        {
        }
		else if (State == VehicleState.Dead)
		{
        }
    }

	VehicleState _state;
	public VehicleState State
    {
        get
        {
            return _state;
        }
        private set
        {
            // Setting the current value again is ignored, so no exit or entry actions run.
            if (_state == value) return;

            ClearState();

            _state = value;

            InitState();
        }
    }
}
