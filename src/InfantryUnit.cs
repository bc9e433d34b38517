/*
 * Shows an infantry squad from incoming unit states. ProcessUnitState sets its targets and
 * InfantryState, and each state change runs InitState for animations, fire timers and death
 * handling. Update moves the CharacterController along a fixed map direction while the unit is
 * seeking or assaulting. It also turns the child soldiers toward their facing or their target and
 * plays firing effects at the modified rate of fire. Touching another unit ahead pauses movement
 * for a second, and the modifier flags from BaseUnit can halt, reverse or stop firing.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Evtabex/Units/Infantry")]
public class InfantryUnit : BaseUnit
{
    #region Variables

    /// <summary>
    /// Values are cast from the byte in UnitState.state, so their order must match the numbers
    /// carried there.
    /// </summary>
    public enum InfantryState : byte
    {
        Idle,           // Not enough orders to move
        Seeking,        // Has orders to move
        Fighting,       // Stopped to shoot at a target
        Dead            // Currently dying or already dead, hence soon removed from map
    }
    
    private CharacterController characterController;

    GameController gameController;

    /// <summary>
    /// Seconds left until the next soft or hard shot effect.
    /// </summary>
    float softAttackTimer, hardAttackTimer;
    BaseUnit softTarget, hardTarget;

    /// <summary>
    /// Velocity built up while airborne; it resets once the unit is grounded.
    /// </summary>
    Vector3 gravity;

    Soldier [] soldiers;

    /// <summary>
    /// Forward is the first child's starting rotation, used while moving. Identity is that rotation
    /// with the player and map facing removed, so a LookRotation toward a target times Identity
    /// keeps the model's own offset.
    /// </summary>
    Quaternion characterRotationIdentity, characterRotationForward;

    Vector3 moveDirectionVector;

    /// <summary>
    /// Movement waits while this is positive; collisions set it to one second.
    /// </summary>
    float collidingTimer;

    private InfantryState _state;

    private CameraShake cameraShake;
    #endregion

    #region Properties

    public BaseUnit SoftTarget {
        get { return softTarget; }
    }

    public BaseUnit HardTarget {
        get { return hardTarget; }
    }

    public InfantryState State {
        get {
            return _state;
        }
        // Assigning the current value does nothing, so ProcessUnitState can set the state on every
        // update without restarting animations or fire timers.
        private set {
            if (_state == value) {
                return;
            }

            ClearState();
            _state = value;
            InitState();
        }
    }

    #endregion
    #region MonoBehaviour

    protected override void Start ()
    {
        // Base setup must come first: it collects the Animation components that InitState plays
        // and builds the modifiers behind rofrateoffirepersecond.
        base.Start ();

        gameObject.layer = playerData.layer;

        characterController = GetComponent<CharacterController> ();
        gameController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController> ();
        soldiers = GetComponentsInChildren<Soldier> ();

        Transform characterTransform = transform.GetChild (0);
        if (characterTransform != null) {
            characterRotationIdentity = Quaternion.Inverse (DirectionUtil.GetRotation (playerData.direction, mapDirection)) * characterTransform.rotation;
            characterRotationForward = characterTransform.rotation;
        }

        // A fixed travel direction from the player's side and the map orientation; movement never
        // steers.
        moveDirectionVector = DirectionUtil.GetVector (playerData.direction, mapDirection);
        
        cameraShake = Camera.main.GetComponent<CameraShake>();
        
        /* Start state */
        // The state field already starts at Idle, where the setter would see no change.
        InitState();
    }

    #region Effects

    public void showWeaponSoftEffect ()
    {
        for (int i = 0; i < soldiers.Length; i++) {
            soldiers [i].weaponSoftFX.Play ();
        }

        cameraShake.DoShake(1f);
    }

    public void showWeaponHardEffect ()
    {
        for (int i = 0; i < soldiers.Length; i++) {
            soldiers [i].weaponHardFX.Play ();
        }

        cameraShake.DoShake(1.75f);
    }

    #endregion
    #region Infantry actions

    void OnCollisionEnter(Collision collisionInfo)
    {
        if (collisionInfo.gameObject.CompareTag("PlayerUnit"))
        {

            Vector3 collisionVector = collisionInfo.transform.position - transform.position;
            Vector3 directionVector = moveDirectionVector * (movementReverse ? -1f : 1f);

            // A positive dot product means the other unit lies ahead in the current travel
            // direction, as with travel (0,0,1) and the other unit at +z. Only a seeking, unhalted
            // unit starts waiting.
            if (Vector3.Dot(directionVector, collisionVector) > 0 && State == InfantryState.Seeking && !movementHalt) {
                collidingTimer = 1;
            }
        }
    }

    void OnCollisionExit(Collision collisionInfo)
    {
        if (collisionInfo.gameObject.CompareTag("PlayerUnit")) {
            Vector3 collisionVector = collisionInfo.transform.position - transform.position;
            Vector3 directionVector = moveDirectionVector * (movementReverse ? -1f : 1f);

            // On separation the wait restarts without the state check, so a unit ahead that moves
            // away still holds this one for another second.
            if (Vector3.Dot(directionVector, collisionVector) > 0) {
                collidingTimer = 1;
            }
        }
    }

    #endregion

    #endregion

    #region State

    public override void ProcessUnitState (UnitState state)
    {
        base.ProcessUnitState (state);

        // Null targets are tolerated; Update skips aiming and firing at them.
        softTarget = gameController.GetUnitById (state.softtarget);
        hardTarget = gameController.GetUnitById (state.hardtarget);
        State = (InfantryState) state.state;
    }

    #endregion

    protected override void Update ()
    {
        #region Update animations
        
        base.Update ();

        if (paused) return;

        collidingTimer -= Time.deltaTime;

        // When moving, rotate to appropriate direction
        if (State == InfantryState.Seeking || assault) {
            for (int i = 0; i < soldiers.Length; i++) {
                Transform soldierTransform = soldiers [i].transform;
                // Lerp clamps its factor, so with a rate of fire of 2 and a 0.02 s frame the
                // factor is 1.2 and the soldier snaps to the facing at once.
                soldierTransform.rotation = Quaternion.Lerp (soldierTransform.rotation, characterRotationForward, Time.deltaTime * rofrateoffirepersecond * 30f);
            }

            /* Update position */
            Vector3 moveDirection = moveDirectionVector * (movementReverse ? -10f : 10f) * movement;
            // Gravity builds up only while airborne, so a fall speeds up each frame. The
            // horizontal speed above is ten units per second per movement point, negated when
            // reversing.
            if (!characterController.isGrounded) {
                gravity += Physics.gravity * Time.deltaTime;

                moveDirection += gravity;
            } else {
                gravity = Vector3.zero;
            }

            // Movement stops while halted, while a collision wait runs, and after Dead has
            // disabled the controller.
            if (!movementHalt && collidingTimer <= 0f && characterController.enabled == true) {
                characterController.Move (moveDirection * Time.deltaTime);
            }
        }

        // While fighting, rotate towards target
        if (State == InfantryState.Fighting) {
            Vector3 targetVector = Vector3.zero;
            for (int i = 0; i < soldiers.Length; i++) {
                Transform soldierTransform = soldiers [i].transform;
                // Hard targets take priority; with no target at all, every soldier is skipped.
                if (hardTarget != null) {
                    targetVector = hardTarget.transform.position - soldierTransform.position;
                } else if (softTarget != null) {
                    targetVector = softTarget.transform.position - soldierTransform.position;
                } else {
                    continue;
                }

                // Zeroing y makes the soldiers turn only around the vertical axis.
                targetVector.y = 0;
                Quaternion targetRotation = Quaternion.LookRotation (targetVector, transform.up) * characterRotationIdentity;

                soldierTransform.rotation = Quaternion.Lerp (soldierTransform.rotation, targetRotation, Time.deltaTime * rofrateoffirepersecond * 30f);
            }
        }

        if (State == InfantryState.Fighting && !firingHalt) {
            // The timers freeze while firing is halted and keep running when there is no target,
            // so a shot comes due but plays an effect only when a target exists.
            softAttackTimer -= Time.deltaTime;
            hardAttackTimer -= Time.deltaTime;

            if (softAttackTimer <= 0f) {
                // Adding the interval instead of resetting keeps the cadence: at rate 2, shots
                // fall every 0.5 s even when a frame overshoots.
                softAttackTimer += 1f / rofrateoffirepersecond;

                if (softTarget != null) {
                    playAnimations("fire soft");
                    showWeaponSoftEffect ();

                    Vector3 dir = transform.position - softTarget.transform.position;
                    // The hit effect plays on a randomly chosen soldier, 40 units above the
                    // target, facing from the target back toward this unit.
                    soldiers [Random.Range (0, soldiers.Length)].softHitFX.Play (
                        softTarget.transform.position + Vector3.up * 40f,
                        Quaternion.LookRotation (dir)
                    );
                }
            }

            if (hardAttackTimer <= 0f) {
                hardAttackTimer += 1f / rofrateoffirepersecond;

                if (hardTarget != null) {
                    playAnimations("fire hard");
                    showWeaponHardEffect ();

                    Vector3 dir = transform.position - hardTarget.transform.position;
                    soldiers [Random.Range (0, soldiers.Length)].hardHitFX.Play (
                        hardTarget.transform.position + Vector3.up * 40f, 
                        Quaternion.LookRotation (dir)
                    );
                }
            }
        }

        #endregion
    }

    #region Attack area

    void OnDrawGizmosSelected ()
    {
        Gizmos.color = new Color (0.0f, 0.0f, 1.0f, 0.25f);
        // The ranges are drawn at ten world units per definition unit.
        Gizmos.DrawSphere (transform.position, unitDefinition.rangehardmax * 10f);

        Gizmos.color = new Color (0.0f, 1.0f, 0.0f, 0.25f);
        Gizmos.DrawSphere (transform.position, unitDefinition.rangesoftmax * 10f);
    }

    #endregion

    #region Internal

    private void InitState ()
    {
        switch (State) {
        case InfantryState.Idle:
            // Queued so the current clip, such as a run, finishes before idle starts.
            playQueuedAnimations("idle");
            break;
        case InfantryState.Seeking:
            playAnimations("run");
            break;
        case InfantryState.Fighting:
            playAnimations("idle");
            // The first shots come one full interval after the unit enters Fighting.
            softAttackTimer = 1f / rofrateoffirepersecond;
            hardAttackTimer = 1f / rofrateoffirepersecond;
            break;
        case InfantryState.Dead:
            if (unitStatusIndicator != null) {
                NGUITools.SetActive (unitStatusIndicator.gameObject, false);
            }

            if (lastDamageType == TargetType.Hard) {
                playAnimations ("die hard");

                // Death sounds come only from the first soldier, so the squad needs at least one
                // Soldier child.
                AudioClip[] hitSounds = soldiers [0].dieHardSound;
                if (hitSounds.Length > 0) {
                    audio.PlayOneShot (hitSounds [Random.Range (0, hitSounds.Length)]);
                }
            } else {
                playAnimations ("die soft");

                AudioClip[] hitSounds = soldiers [0].dieSoftSound;
                if (hitSounds.Length > 0) {
                    audio.PlayOneShot (hitSounds [Random.Range (0, hitSounds.Length)]);
                }
            }

            // Disabling the controller stops Update from moving the body while the tween sinks it.
            characterController.enabled = false;
            // Sinks the unit 15 units below its current position over 7 seconds; the true flag
            // makes the target position relative.
            HOTween.To (transform, 7f, new TweenParms ()
                        .Prop ("position", new Vector3 (0, -15, 0), true)
                        .Ease (EaseType.EaseInQuint)
                        .AutoKill (true)
            );
            break;
        }
    }

    private void ClearState ()
    {
        switch (State) {
        case InfantryState.Idle:
            break;
        case InfantryState.Seeking:
            break;
        case InfantryState.Fighting:
            break;
        case InfantryState.Dead:
            break;
        }
    }
    #endregion
} // INFANTRY UNIT
