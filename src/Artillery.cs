/*
 * An artillery barrage command that runs on the same two clocks as Airstrike: frame-timed
 * explosions and delayed camera shakes in Update, and turn-timed attacks in ProcessTurn. Unlike
 * Airstrike it has no target and never ends early. Each tick raises OnAttack for every unit in
 * range until the lifetime of duration plus 0.25 s runs out.
 */
using UnityEngine;
using System.Collections;
using System;

public class Artillery : MonoBehaviour, IAI, ICommandAttack
{
	public delegate void DestroyDelegate(Artillery command);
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

	private float damageTimer;
	private float aiDamageTimer;
	private float lifeTimer;
	
	bool paused = false;

	CameraShake cameraShake;
	
	void Start()
	{
		aiDamageTimer = damageTimer = 1.0f;

		lifeTimer = commandDefinition.duration + 0.25f;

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
			// The 1.4 s shake coroutine runs on the explosion's DelayedDestroy component. The
			// explosion prefab must carry one, and the shake is tied to that object's lifetime,
			// not this command's.
			ex.GetComponent<DelayedDestroy>().StartCoroutine(DelayShake());
		}
	}

	IEnumerator DelayShake()
	{
		yield return new WaitForSeconds(1.4f);
		cameraShake.DoShake(5);
	}

	public void ProcessTurn(float realTurnLength, float turnLength)
	{
		aiDamageTimer -= realTurnLength;
		lifeTimer -= realTurnLength;
		if(processing && aiDamageTimer <= 0.0f)
		{
			aiDamageTimer += 1;

			// Hits reach ten times the radius, twice the scatter of the visual explosions, and
			// include every BaseUnit in range with no filter by side. The OnAttack listeners
			// decide what each hit does.
			Collider[] colliders = Physics.OverlapSphere(transform.position, (commandDefinition.radius*10.0f));

			foreach(Collider collider in colliders)
			{
				BaseUnit unit = collider.GetComponent<BaseUnit>();
				if(unit == null)
				{
					continue;
				}

				if(OnAttack != null)
				{
					OnAttack(commandDefinition, playerData, unit);
				}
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
