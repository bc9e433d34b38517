/*
 * Holds the shared state of a map unit: health, side, definition stats scaled by active modifiers,
 * and a status indicator that follows it on screen. Incoming UnitState snapshots overwrite health
 * and correct position unless the unit is processing. Other code adds and removes command and
 * terrain modifiers, and each change recomputes the multipliers and flags in UpdateModifiers.
 * Command modifiers expire as Update counts down their durations. Start must run before any
 * modifier call, because it creates the collections and reads the indicator and cameras that later
 * calls use.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class BaseUnit : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Nothing in this class calls the Raise methods below; they let other code fire these events
    /// with this unit as the sender.
    /// </summary>
    public delegate void DestroyDelegate(BaseUnit unit);
    public event DestroyDelegate OnDestroyed;

    public delegate void AttackDelegate(BaseUnit unit, BaseUnit target);
    public event AttackDelegate OnAttack;

    public delegate void UpdateDelegate(BaseUnit unit, UnitState state);
    public event UpdateDelegate OnUpdate;

    [HideInInspector]
    public ushort id;

    [HideInInspector]
    public MapDirection mapDirection;
    [HideInInspector]
    public UnitDefinition unitDefinition;
    [HideInInspector]
    public PlayerData playerData;

    [HideInInspector]
    public short health;

    /// <summary>
    /// InfantryUnit reads this when it enters Dead, to choose between the hard and soft death
    /// animation and sound.
    /// </summary>
    [HideInInspector]
    public TargetType lastDamageType;
    [HideInInspector]
    public string lastWeaponType;

    [HideInInspector]
    public UIUnitIndicators unitStatusIndicator;

    [HideInInspector]
    public bool processing;

    /// <summary>
    /// These multiply the definition's stats, and UpdateModifiers rebuilds them from scratch on
    /// every modifier change; 1 means unchanged.
    /// </summary>
    private float movMod; //speed
    private float damageSoftMod;
    private float damageHardMod;
    private float rofMod; //rate of fire
    private List<UnitModifier> unitModifiers;
    /// <summary>
    /// Keyed by terrain modifier id. Each list holds every added instance with that id, but
    /// UpdateModifiers applies only the first, so repeats of one terrain do not stack.
    /// </summary>
    private Dictionary<ushort, List<TerrainModifierDefinition>> terrainModifiers;

    [HideInInspector]
    public bool hasOwnModifier;
    [HideInInspector]
    public bool hasEnemyModifier;

    protected Animation[] animations;

    private Camera mainCamera;
    private Camera uiCamera;

    #endregion

    #region Properties

    [HideInInspector]
    public bool alive
    {
        get
        {
            return health > 0;
        }
    }

    /// <summary>
    /// The OnPauseGame and OnResumeGame handlers set this; while it is true, Update stops counting
    /// down modifier durations.
    /// </summary>
    protected bool paused { get; private set; }

    /// <summary>
    /// Only UpdateModifiers writes cover and the flags below. Cover starts at 1 and drops below 1
    /// when a terrain modifier gives cover.
    /// </summary>
    public virtual float cover {
        get;
        protected set;
    }
    
    public virtual bool assault {
        get;
        protected set;
    }
        
    public virtual bool movementHalt {
        get;
        protected set;
    }
        
    public virtual bool movementReverse {
        get;
        protected set;
    }
    
    public virtual bool firingHalt {
        get;
        protected set;
    }
        
    public virtual bool coverFire {
        get;
        protected set;
    }

    /// <summary>
    /// Example: a definition movement of 2 with one command modifier of mov 0.5 gives movMod 1.5
    /// and a movement of 3.
    /// </summary>
    public float movement {
        get {
            return unitDefinition.movement * movMod;
        }
    }
    
    public short damagevssofttarget
    {
        get {
            // The cast truncates toward zero, so a base damage of 15 with damageSoftMod 1.1 gives
            // 16, not 16.5.
            return (short) (unitDefinition.damagevssofttarget * damageSoftMod);
        }
    }

        public short damagevshardtarget
    {
        get {
            return (short) (unitDefinition.damagevshardtarget * damageHardMod);
        }
    }

    public float rofrateoffirepersecond {
        get {
            return unitDefinition.rofrateoffirepersecond * rofMod;
        }
    }

    #endregion
    #region MonoBehaviour

    protected virtual void Start()
    {
        // This runs only once, so playAnimations never plays Animation components on children
        // added later.
        animations = GetComponentsInChildren<Animation>();

        // InfantryUnit's collision handlers use this tag to recognise other units.
        tag = "PlayerUnit";

        // These collections must exist before UpdateModifiers below and before any add or remove
        // call, or those calls hit null.
        unitModifiers = new List<UnitModifier>(2);
        terrainModifiers = new Dictionary<ushort, List<TerrainModifierDefinition>>(6);

        health = unitDefinition.health;
        unitStatusIndicator.setShortName(unitDefinition.shortname);

        /* Set team icon */
        if (playerData.nation.id == (int)Nation.GE) {
            unitStatusIndicator.setSideIcon("ge_icon");
        } else if (playerData.nation.id == (int)Nation.US) {
            unitStatusIndicator.setSideIcon("us_icon");
        }

        UpdateModifiers();

        // Both cameras must be found before MoveIndicator runs, because it projects through them.
        mainCamera = NGUITools.FindCameraForLayer (gameObject.layer);
        uiCamera = NGUITools.FindCameraForLayer (LayerMask.NameToLayer("UILayer"));

        UpdateCommandIndicators ();
        MoveIndicator();
    }

    protected virtual void OnPauseGame ()
    {
        paused = true;
    }

    protected virtual void OnResumeGame ()
    {
        paused = false;
    }

    protected void playAnimations(string animationName)
    {
        // The Animation indexer returns null for a clip the component lacks, so each child plays
        // the clip only if it has it and the rest are skipped.
        for (var a = 0; a < animations.Length; a++) {
            if (animations [a] [animationName] != null) {
                animations [a].Play (animationName);
            }
        }
    }

    protected void playQueuedAnimations(string animationName)
    {
        for (var a = 0; a < animations.Length; a++) {
            if (animations [a] [animationName] != null) {
                // PlayQueued starts the clip after the current one ends instead of cutting it off.
                animations [a].PlayQueued (animationName);
            }
        }
    }

    void OnDestroy()
    {
        // Destroy our Hud Icons
        if (unitStatusIndicator != null) {
            Destroy(unitStatusIndicator.gameObject);
        }
    }

    #endregion

    /// <summary>
    /// Applies a snapshot: it always sets health, and sets position only when the unit is more than
    /// 10 world units off. Positions arrive scaled by ten, so wx 1234 means x 123.4. A unit 4 units
    /// out of place keeps its local position; one 12 units away is moved. The health bar is
    /// refreshed even while processing.
    /// </summary>
    public virtual void ProcessUnitState(UnitState state)
    {
        if (!processing) {
            health = state.health;
            if (rigidbody != null) {
                Vector3 newpos = new Vector3(state.wx, state.wy, state.wz) * .1f;
                if (Vector3.Distance(rigidbody.position, newpos) > 10f) {
                    rigidbody.MovePosition(newpos);
                }
            } else {
            Vector3 moveVector = new Vector3(state.wx, state.wy, state.wz) * .1f - transform.position;
                if (moveVector.magnitude > 10f) { //If distance is too big, just teleport.
                // Translating by the full difference puts the transform exactly on the received
                // point.
                transform.Translate (moveVector, Space.World);
            }
        }
        }

        unitStatusIndicator.setHealthIndicator (health, unitDefinition.health);
    }

    protected virtual void Update ()
    {
        #region Update modifiers

        if (paused) return;

        // Walking the list backwards lets removeUnitModifier delete the current entry without
        // skipping the next one.
        for (int i = unitModifiers.Count - 1; i >= 0; i--) {
            UnitModifier modifier = unitModifiers[i];

            // UnitModifier is a class, so this counts down the stored modifier itself.
            modifier.durationTimer -= Time.deltaTime;
            if (modifier.durationTimer < 0f) {
                // Removal also recomputes the multipliers and indicators, so an expired command
                // stops affecting stats in the same frame.
                removeUnitModifier (modifier);
            }
        }

        #endregion
    }

    protected virtual void LateUpdate ()
    {
        // This runs in LateUpdate so the indicator uses the position reached after this frame's
        // movement in Update.
        MoveIndicator ();
    }

    protected void MoveIndicator ()
    {
        if (unitStatusIndicator != null) {
            // Projects through the world camera to viewport coordinates, then back out through the
            // UI camera, so the indicator sits over the unit on screen.
            Vector3 viewpos = mainCamera.WorldToViewportPoint (transform.position);
            Vector3 uipos = uiCamera.ViewportToWorldPoint (viewpos);

            uipos.z = 0;

            unitStatusIndicator.transform.position = uipos;
        }
    }

    public void RaiseOnDestroyed()
    {
        if (OnDestroyed != null) {
            OnDestroyed(this);
        }
    }

    public void RaiseOnAttack(BaseUnit target)
    {
        if (OnAttack != null) {
            OnAttack(this, target);
        }
    }

    public void RaiseOnUpdate(UnitState state)
    {
        if (OnUpdate != null) {
            OnUpdate(this, state);
        }
    }


    #region UnitModifiers

    /// <summary>
    /// Rebuilds every multiplier and flag from its default. Command modifiers multiply: mov 0.2 and
    /// mov -0.5 give 1.2 × 0.5 = 0.6. Flags are ORed, so one modifier setting a flag is enough.
    /// Terrain effects are applied after that.
    /// </summary>
    private void UpdateModifiers ()
    {
        /* Default values */
        movMod = 1f;
        damageSoftMod = 1f;
        damageHardMod = 1f;
        rofMod = 1f;
        cover = 1f;

        assault = false;
        movementHalt = false;
        movementReverse = false;
        firingHalt = false;
        coverFire = false;

        foreach (UnitModifier modifier in unitModifiers)
        {
            movMod *= 1f + modifier.command.mov;
            damageSoftMod *= 1f + modifier.command.damsoft;
            damageHardMod *= 1f + modifier.command.damhard;
            rofMod *= 1f + modifier.command.rof;

            assault |= modifier.assault;
            movementHalt |= modifier.movementHalt;
            movementReverse |= modifier.movementReverse;
            firingHalt |= modifier.firingHalt;
            coverFire |= modifier.coverFire;
        }

        // Terrain movement takes the slowest terrain rather than a product: mov -0.3 and -0.5 give
        // min(0.7, 0.5) = 0.5.
        var mov = 1.0f;
        foreach (var list in terrainModifiers.Values)
        {
            // Lists emptied by removeTerrainModifier stay in the dictionary and are skipped here.
            if (list == null || list.Count == 0) continue;
            var modifier = list[0];

            mov = Mathf.Min(mov, 1f + modifier.mov);
            damageSoftMod *= 1f + modifier.damsoft;
            damageHardMod *= 1f + modifier.damhard;
            rofMod *= 1f + modifier.rof;
            // Cover multiplies the uncovered share: cover 0.5 and 0.2 give 0.5 × 0.8 = 0.4. Any
            // value under 1 turns on the cover indicator.
            cover *= 1f - modifier.cover;
        }
        movMod *= mov;

        unitStatusIndicator.setCoverIndicator(cover < 1f);
    }

    /// <summary>
    /// When several modifiers come from one side, the last one in the list sets that side's
    /// indicator; a side with none is cleared to an empty string.
    /// </summary>
    private void UpdateCommandIndicators ()
    {
        bool hasOwn = false;
        bool hasEnemy = false;
        for (int i = 0, imax = unitModifiers.Count; i < imax; i++) {
            UnitModifier modifier = unitModifiers [i];

            if (modifier.playerId != playerData.id) {
                hasEnemy = true;
                unitStatusIndicator.setEnemyCommandIndicator (modifier.command.indicator);
            } else {
                hasOwn = true;
                unitStatusIndicator.setOwnCommandIndicator (modifier.command.indicator);
            }
        }

        if (!hasEnemy) {
            unitStatusIndicator.setEnemyCommandIndicator (string.Empty);
        }
        if (!hasOwn) {
            unitStatusIndicator.setOwnCommandIndicator (string.Empty);
        }
    }

    /// <summary>
    /// Adding the same modifier twice stores it twice, and its multipliers are applied twice.
    /// </summary>
    public void addUnitModifier(UnitModifier unitModifier)
    {
        if (unitModifier.playerId != playerData.id) {
            hasEnemyModifier = true;
        } else if (unitModifier.playerId == playerData.id) {
            hasOwnModifier = true;
        }

        unitModifiers.Add (unitModifier);
        UpdateModifiers ();
        UpdateCommandIndicators ();
    }

    /// <summary>
    /// Removing a modifier that is not in the list changes no entry but still refreshes the flags,
    /// multipliers and indicators.
    /// </summary>
    public void removeUnitModifier(UnitModifier unitModifier)
    {
        // The side's flag stays set while another modifier from the same side is still active.
        if (unitModifier.playerId != playerData.id) {
            hasEnemyModifier = unitModifiers.Exists(m => m != unitModifier && m.playerId != playerData.id);
        } else if (unitModifier.playerId == playerData.id) {
            hasOwnModifier = unitModifiers.Exists(m => m != unitModifier && m.playerId == playerData.id);
        }

        unitModifiers.Remove (unitModifier);
        UpdateModifiers ();
        UpdateCommandIndicators ();
    }

    /// <summary>
    /// Drops every command modifier at once; terrain modifiers are kept.
    /// </summary>
    public void clearUnitModifiers() {
        hasEnemyModifier = false;
        hasOwnModifier = false;

        unitModifiers.Clear();
        UpdateModifiers ();
        UpdateCommandIndicators ();
    }

    #endregion

    #region TerrainModifiers

    /// <summary>
    /// The first instance of a terrain id creates its list; later instances with that id only queue
    /// behind the first.
    /// </summary>
    public void addTerrainModifier(TerrainModifierDefinition terrainModifier)
    {
        if (!terrainModifiers.ContainsKey(terrainModifier.id)) {
            terrainModifiers.Add(terrainModifier.id, new List<TerrainModifierDefinition>());
        }

        terrainModifiers[terrainModifier.id].Add(terrainModifier);
        UpdateModifiers();
    }

    /// <summary>
    /// An id that was never added is ignored without recomputing. Otherwise one matching instance
    /// is removed, and the next one in its list, if any, takes effect.
    /// </summary>
    public void removeTerrainModifier(TerrainModifierDefinition terrainModifier)
    {
        if (!terrainModifiers.ContainsKey(terrainModifier.id)) {
            return;
        }

        terrainModifiers[terrainModifier.id].Remove(terrainModifier);
        UpdateModifiers();
    }

    #endregion

}
