/*
 * Update and ProcessTurn run on separate clocks. Update uses frame time to spawn scattered
 * explosions and camera shakes for show, and stops while paused. ProcessTurn uses the turn length
 * to raise OnAttack against targetUnit and to count down the lifetime. Damage is not applied here:
 * OnAttack listeners do that. OnDestroyed asks the owner to remove the command and is raised again
 * on each later turn while ProcessTurn is still called.
 */
using UnityEngine;
using System;

/// <summary>
/// An airstrike command that damages only targetUnit once per simulated second until its duration
/// plus 0.25 s has passed or the target has gone.
/// </summary>
public class Airstrike : MonoBehaviour, IAI, ICommandAttack
{
	public delegate void DestroyDelegate(Airstrike command);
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
	public GameObject usPlane;
	public GameObject gePlane;

	public BaseUnit targetUnit;

	private float damageTimer;
	private float aiDamageTimer;
	private float lifeTimer;
	
	bool paused = false;

	CameraShake cameraShake;
	
	void Start()
	{
		aiDamageTimer = damageTimer = 1.0f;

		lifeTimer = commandDefinition.duration + 0.25f;
		
		// The plane model follows the owning player's nation: GE gets gePlane, any other nation
		// gets usPlane, turned to a random heading.
		GameObject plane = Instantiate((playerData.nation.id == (int)Nation.GE ? gePlane : usPlane)) as GameObject;
		plane.transform.parent = transform;
		plane.transform.Reset();
		plane.transform.rotation = Quaternion.AngleAxis(360 * UnityEngine.Random.value, Vector3.up);

		cameraShake = Camera.main.GetComponent<CameraShake>();
	}

	void OnPauseGame()
	{
		paused = true;
	}

	void OnResumeGame()
	{
		paused = false;
	}
	
	void Update()
	{
		if(paused)
		{
			return;
		}
		
		damageTimer -= Time.deltaTime;
		if(damageTimer <= 0.0f)
		{
			damageTimer += 1;
			Vector2 offsetVector = commandDefinition.radius * 5 * UnityEngine.Random.insideUnitCircle;
			GameObject ex = Instantiate(explosion) as GameObject;
			ex.transform.position = transform.position + new Vector3(offsetVector.x, 0, offsetVector.y);
			cameraShake.DoShake(3);
		}
	}

	public void ProcessTurn(float realTurnLength, float turnLength)
	{
		// A target that has gone (destroyed or off the field) ends the strike at once.
		if(targetUnit == null)
		{
			if(OnDestroyed != null)
			{
				OnDestroyed(this);
			}
			return;
		}

		aiDamageTimer -= realTurnLength;
		lifeTimer -= realTurnLength;
		// While processing is false the timer still runs down, so held-back hits then come one per
		// turn until the timer is above zero again.
		if(processing && aiDamageTimer <= 0.0f)
		{
			aiDamageTimer += 1;

			if(OnAttack != null)
			{
				OnAttack(commandDefinition, playerData, targetUnit);
			}
		}
		if(lifeTimer <= 0.0f)
		{
			if(OnDestroyed != null)
			{
				OnDestroyed(this);
			}
		}
	}
}
