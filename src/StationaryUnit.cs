/*
 * Drives a unit that never moves: a turret that turns toward a target and two weapons, soft and
 * hard, that fire on timers while the unit is fighting. State and both targets arrive through
 * ProcessUnitState, which resolves target ids through the GameController and then sets State. The
 * State setter runs InitState, which plays the animation for the new state, resets the fire timers
 * or starts the death sequence. Update eases the turret toward the hard target, or the soft one if
 * there is no hard target, and fires each weapon when its timer runs out, playing muzzle, hit and
 * camera shake effects.
 */
using UnityEngine;
using Holoville.HOTween;

[AddComponentMenu("Evtabex/Units/Stationary")]
[RequireComponent(typeof(Collider))]
public sealed class StationaryUnit : BaseUnit
{
    /// <summary>
    /// Numeric values must match what the sender puts in UnitState.state, since ProcessUnitState
    /// casts that byte straight to this enum.
    /// </summary>
    public enum StationaryState : byte
    {
        Idle,
        Seeking,
        Fighting,
		Dead
    }

    /// <summary>
    /// Each prefab is optional; SetupEffects instantiates only the ones that are set, and each
    /// needs a component implementing IFX to be played.
    /// </summary>
    public GameObject softHitEffectPrefab;
    public GameObject hardHitEffectPrefab;
    public GameObject weaponHardEffectPrefab;
    public GameObject weaponSoftEffectPrefab;
    public GameObject destroyedSmokeEffectPrefab;

    GameController gameController;

    /// <summary>
    /// Seconds left before each weapon may fire again; counted down in Update while fighting and
    /// set to one fire interval on entering Fighting.
    /// </summary>
    float softAttackTimer;
    float hardAttackTimer;
    BaseUnit softTarget;
    BaseUnit hardTarget;

    // Effects
    IFX weaponSoftFX;
    IFX weaponHardFX;
    IFX softHitFX;
    IFX hardHitFX;
    IFX destroyedSmokeFX;

    Transform turret;
    /// <summary>
    /// Turret's starting local rotation with the map rotation removed, reapplied as a resting
    /// offset on top of each aim rotation.
    /// </summary>
    Quaternion turretRotationIdentity;

    /// <summary>
    /// Inverse of the rotation for this player's direction on the map; used to take world offsets
    /// into the unit's map-neutral frame.
    /// </summary>
    Quaternion inverseMapRotation;
    CameraShake cameraShake;

    protected override void Start()
    {
        base.Start();

        // Needs an object tagged GameController in the scene; its GetUnitById turns target ids
        // into units.
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        gameObject.layer = playerData.layer;

        SetupEffects();

        inverseMapRotation = Quaternion.Inverse(DirectionUtil.GetRotation(playerData.direction, mapDirection));

        turret = transform.FindInChildren("turret");
        if (turret != null)
        {
            // Stores the start pose in map-neutral form so Update can multiply it onto the look
            // rotation toward a target.
            turretRotationIdentity = inverseMapRotation * turret.localRotation;
        }

        cameraShake = Camera.main.GetComponent<CameraShake>();

		// The state field already starts at Idle, where the setter would see no change.
		InitState();
    }

    /// <summary>
    /// Weapon and smoke effects are parented to the child named after them and reset onto that
    /// anchor, so they play from the muzzle or hull point. Hit effects hang off the unit root
    /// without a reset, because they are played at the target's position.
    /// </summary>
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
        // Checks the prefab rather than the effect, so an unset smoke prefab makes this a no-op.
        if(destroyedSmokeEffectPrefab == null) return;

        destroyedSmokeFX.Play();
    }

    /// <summary>
    /// Targets are looked up before State is set, so a switch into Fighting already has its targets
    /// for the first Update.
    /// </summary>
    public override void ProcessUnitState(UnitState state)
    {
        base.ProcessUnitState(state);

        softTarget = gameController.GetUnitById(state.softtarget);
        hardTarget = gameController.GetUnitById(state.hardtarget);
        // The setter only runs ClearState and InitState on a real change, so repeated updates with
        // the same state don't restart animations or timers.
        State = (StationaryState)state.state;
    }

    protected override void Update()
    {
        base.Update();

        if (paused)
        {
            return;
        }
        if (State == StationaryState.Dead)
        {
            return;
        }

        // Seek
        if (turret != null)
        {
            if (hardTarget != null || softTarget != null)
            {
                Vector3 targetRelative = Vector3.zero;
                // Inverse of the unit's rotation combined with the map rotation, bringing the
                // world offset to the target into the frame the turret's local rotation is
                // measured in.
                Quaternion inverseRotation = Quaternion.Inverse(inverseMapRotation * transform.rotation);

                if (hardTarget != null)
                {
                    targetRelative = inverseRotation * (hardTarget.transform.position - turret.position);
                } 
                else if (softTarget != null)
                {
                    targetRelative = inverseRotation * (softTarget.transform.position - turret.position);
                }

                // Flattening keeps the turret turning only around the vertical axis.
                targetRelative.y = 0;

                Quaternion rotation = Quaternion.LookRotation(targetRelative, Vector3.up) * turretRotationIdentity;
                // The lerp factor scales with fire rate: at 2 shots per second and 0.016 s frames
                // it covers 0.32 of the remaining angle each frame.
                turret.localRotation = Quaternion.Lerp(turret.localRotation, rotation, Time.deltaTime * rofrateoffirepersecond * 10);
            }
        }

        // Fighting
        if (State == StationaryState.Fighting)
        {
            if (!firingHalt)
            {
                softAttackTimer -= Time.deltaTime;
                hardAttackTimer -= Time.deltaTime;

                // Fire soft
                if (softAttackTimer <= 0.0)
                {
                    // Adding the interval instead of assigning it keeps the average rate when a
                    // frame overshoots: at 2 shots per second a timer of -0.01 becomes 0.49. The
                    // timer rolls over even with no target.
                    softAttackTimer += 1.0f / rofrateoffirepersecond;

                    if (softTarget != null)
                    {
                        playAnimations("fire soft");
                        showWeaponSoftEffect();

                        Vector3 dir = transform.position - softTarget.transform.position;
                        // The hit effect plays 40 units above the target, facing back toward this
                        // unit.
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
        // Draws the hard range in blue and the soft range in green while the unit is selected in
        // the editor, each range field scaled by 10.
        Gizmos.DrawSphere(transform.position, unitDefinition.rangehardmax * 10);
        Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.25f);
        Gizmos.DrawSphere(transform.position, unitDefinition.rangesoftmax * 10);
    }

    /// <summary>
    /// Entry actions for the current State, run by the setter after _state changes and once from
    /// Start.
    /// </summary>
    void InitState()
    {
        if(State == StationaryState.Idle)
        {
            playQueuedAnimations("idle");
        }
        else if (State == StationaryState.Seeking)
        {
            playAnimations("run");
        }
        else if (State == StationaryState.Fighting)
        {
            playAnimations("idle");

            // Entering Fighting makes each weapon wait one full interval before its first shot.
            softAttackTimer = 1.0f / rofrateoffirepersecond;
            hardAttackTimer = 1.0f / rofrateoffirepersecond;
        }
		else if (State == StationaryState.Dead)
		{
            if(unitStatusIndicator != null) NGUITools.SetActive(unitStatusIndicator.gameObject, false);

            // The death animation follows the type of the last damage taken.
            if (lastDamageType == TargetType.Hard)
            {
                playAnimations("die hard");
            }
            else
            {
                playAnimations("die soft");
            }
            showDestroyedSmokeEffect();

            // With the collider off, the wreck no longer takes part in collisions or triggers
            // while it sinks.
            collider.enabled = false;
			
			// Sinks the wreck 50 units below where it died over 7 seconds, easing in so it starts
			// slowly; the tween removes itself when done.
			HOTween.To(transform, 7.0f, new TweenParms()
			.Prop("position", new Vector3(0, -50, 0), true)
			.Ease(EaseType.EaseInQuint)
			.AutoKill(true)
			);
		}
    }

    /// <summary>
    /// Called by the setter before _state changes, so it sees the outgoing state.
    /// </summary>
    void ClearState()
    {
        if (State == StationaryState.Idle)
        {
        }
        else if (State == StationaryState.Seeking)
        {
        }
        else if (State == StationaryState.Fighting)
        {
        }
		else if (State == StationaryState.Dead)
		{
        }
    }

    StationaryState _state;
    public StationaryState State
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
