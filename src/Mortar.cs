/*
 * Runs a timed mortar barrage at its own position. Update shows one explosion per second of frame
 * time at a random spot. ProcessTurn runs on turn time: while processing, it reports every unit in
 * range through OnAttack once per second, and it raises OnDestroyed once the lifetime is used up.
 */
using UnityEngine;

public class Mortar : MonoBehaviour, IAI, ICommandAttack
{
    public delegate void DestroyDelegate(Mortar command);
    public event DestroyDelegate OnDestroyed;
    public event CommandAttackDelegate OnAttack;

    [HideInInspector]
    public ushort id;
    [HideInInspector]
    public bool processing;

    [HideInInspector]
    public CommandDefinition commandDefinition;
    [HideInInspector]
    public PlayerData playerData;

    public GameObject explosion;

    private float damageTimer, aiDamageTimer;
    private float lifeTimer;

    private bool paused;

    private CameraShake cameraShake;

    void Start ()
    {
        aiDamageTimer = damageTimer = 1f;

        // The extra quarter second means a damage tick due exactly at the end of the duration
        // still happens.
        lifeTimer = commandDefinition.duration + 0.25f;
        
        cameraShake = Camera.main.GetComponent<CameraShake>();
    }

    void OnPauseGame ()
    {
        paused = true;
    }

    void OnResumeGame ()
    {
        paused = false;
    }

    void Update ()
    {
        if (paused) return;

        damageTimer -= Time.deltaTime;
        if (damageTimer <= 0f) {
            damageTimer ++;

            // Explosions land within radius × 5 on the ground plane, while the damage below
            // reaches radius × 10.
            Vector2 randomPoint = commandDefinition.radius * 5f * Random.insideUnitCircle;

            GameObject explosionEffect = Instantiate (explosion) as GameObject;
            explosionEffect.transform.position = transform.position + new Vector3 (randomPoint.x, 0, randomPoint.y);

            cameraShake.DoShake(2f);
        }
    }

    public void ProcessTurn (float realTurnLength, float turnLength)
    {
        aiDamageTimer -= realTurnLength;
        lifeTimer -= realTurnLength;

        if (processing && aiDamageTimer <= 0f) {
            // Adding one second keeps the damage cadence fixed even when a turn overshoots.
            aiDamageTimer ++;
            Collider [] colliders = Physics.OverlapSphere (transform.position, commandDefinition.radius * 10f);
            for (int i = 0; i < colliders.Length; i++) {
                BaseUnit unit = colliders [i].GetComponent<BaseUnit> ();
                if (unit == null) {
                    continue;
                }

                if (OnAttack != null) {
                    // Every collider with a BaseUnit is reported, whichever player owns it.
                    OnAttack(commandDefinition, playerData, unit);
                }
            }
        }

        // Once the lifetime is used up, OnDestroyed fires on every later turn; removing the mortar
        // is left to the handler.
        if (lifeTimer <= 0f) {
            if (OnDestroyed != null) {
                OnDestroyed(this);
            }
        }
    }
}
