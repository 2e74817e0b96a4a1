/*
 * Runs each enemy unit and each enemy projectile: it keeps health, flashes the unit's renderers
 * when hit, and follows the player's position. It also handles the unit's death effects, scoring
 * and removal. Awake caches references and then starts a 0.02 s repeating Features call, which
 * drives the flash and tracking steps. TakeDamage lowers health and starts a flash, and it calls
 * Death once health reaches zero. Death reads the unit's type tags from UnitTag to choose
 * child-mine bursts, particles, sounds, time and score rewards, and how the object is destroyed.
 * HiddenComponent holds the cached references and tracking values that EnemyWeapon also reads.
 */
using UnityEngine;

[System.Serializable]
public class HiddenComponent
{
	/// <summary>
	/// Offsets from this unit to its target, written by Feature_OffsiveEnemy. The distances end as
	/// absolute values and the directions as -1, 0 or 1.
	/// </summary>
	public float xDistance;
	public float yDistance;
	public float xDirection;
	public float yDirection;
	public Transform target;
	public Transform spawnHoder;
	public Transform myTransform;
	public Renderer[] myRenderer;
	public Rigidbody myRigidbody;
	public CameraMovement myCamera;
	public UnityEngine.AI.NavMeshAgent myNavMeshAgent;
	/// <summary>
	/// Per-slot weapon timers. Features lowers each one by Time.deltaTime while it is above zero,
	/// so a slot is ready once its value is zero or below.
	/// </summary>
	public float[] channel = new float[1];
	public float[] cd = new float[1];
}

public class EnemyData : UnitTag
{
	[Header("Common Data")]
	public float health;
	public float movementSpeed;
	public bool counteractMissle;

	[Header("Damage Effect")]
	public bool flashOn;
	public Color flashColor;
	private Color[] defaultColor;
	private bool isFlashing;
	/// <summary>
	/// Remaining flash time. TakeDamage starts it at 0.075, and it is reduced by Time.deltaTime
	/// only when the colour toggles.
	/// </summary>
	private float flashing1;
	/// <summary>
	/// Wait before the next colour toggle. It is reset to twice Time.deltaTime after each toggle.
	/// </summary>
	private float flashing2;
	public DeathParticle[] deathParticle;

	[Header("Offensive Enemy")]
	public bool isOffensive;
	public bool usingNavMesh;
	[HideInInspector] public HiddenComponent hC;
	private InGameUI inGameUIScript;

	private void Awake ()
	{
		Setting_Flash();
		Setting_OffsiveEnemy();
		// Flashing and tracking run on a fixed 0.02 s repeating invoke that starts at once, not in
		// Update.
		InvokeRepeating("Features", 0f, 0.02f);

		//===Referencing===
		inGameUIScript = GameObject.Find("Script Holder").GetComponent<InGameUI>();
	}

	private void Features()
	{
		Feature_Flashing();
		Feature_OffsiveEnemy();
	}

	/// <summary>
	/// Does nothing once health is at or below zero, so repeated hits on a dead unit cannot call
	/// Death twice.
	/// </summary>
	public void TakeDamage (GameObject damageResource, int damage)
	{
		if (health > 0f)
		{
			// Sea-floor units never lose health, so they can never reach Death through this
			// method.
			if (ut_typeA != SpecifiedTypeA.seaFloor)
				health = health - damage;

			if (health > 0f && flashOn == true)
			{
				// Set true so that the first toggle in Feature_Flashing flips it to false and
				// paints flashColor first.
				isFlashing = true;
				flashing1 = 0.075f;
			}

			// Mini bosses are excluded here, so their health can drop to zero without Death being
			// called from this method.
			if (health <= 0f && ut_typeA != SpecifiedTypeA.miniBoss)
			{
				// A null damage source counts as a death not caused by the player, which skips
				// scoring in Death.
				bool killedByPlayer = damageResource != null;
				Death(killedByPlayer);
			}
		}
	}

	private void Setting_Flash ()
	{
		if (flashOn == true)
		{
			// Renderers are collected only when flashOn is set, and hC.myRenderer is what
			// Feature_FlashingFlash loops over.
			hC.myRenderer = GetComponentsInChildren<Renderer>();
			defaultColor = new Color[hC.myRenderer.Length];

			for (int i=0; i < hC.myRenderer.Length; i++)
			{
				// Reading Renderer.material gives each renderer its own material instance, so
				// recolouring affects only this unit. The stored colours are restored when the
				// flash ends.
				defaultColor[i] = hC.myRenderer[i].material.color;
			}
		}
	}

	private void Setting_OffsiveEnemy ()
	{
		// Cached for every unit, offensive or not, because Death and the EnemyWeapon movement
		// routines use hC.myTransform.
		hC.myTransform = GetComponent<Transform>();

		if (isOffensive == true)
		{
			hC.target = GameObject.Find("Player").transform;
			hC.spawnHoder = GameObject.Find("Spawned Objects").transform;
			hC.myCamera = GameObject.Find("Main Camera").GetComponent <CameraMovement>();
			hC.myRigidbody = GetComponent<Rigidbody>();
		}

		if (usingNavMesh == true)
		{
			hC.myNavMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
			hC.myNavMeshAgent.speed = movementSpeed;
			hC.myNavMeshAgent.acceleration = movementSpeed;
			hC.myNavMeshAgent.baseOffset = 110f;
			hC.myNavMeshAgent.enabled = true;
		}
	}

	/// <summary>
	/// Example: after a hit, flashing1 is 0.075. Each time flashing2 runs out, the colour flips and
	/// flashing1 drops by one deltaTime. At 0.016 s frames it takes five flips to reach zero, and
	/// flashing2 counts down twice deltaTime between flips.
	/// </summary>
	private void Feature_Flashing ()
	{
		if (flashing1 > 0f)
		{
			if (flashing2 <= 0f)
			{
				flashing2 = Time.deltaTime * 2f;
				flashing1 = flashing1 - Time.deltaTime;
				isFlashing = !isFlashing;

				if (isFlashing == true)
				{
					Feature_FlashingFlash (true);
				}
				else
				{
					Feature_FlashingFlash (false);
				}
				
				// Restores the default colours when the timer expires, even if the last toggle
				// painted flashColor.
				if (flashing1 <= 0f)
				{
					Feature_FlashingFlash (true);
				}
			}
			else
			{
				flashing2 = flashing2 - Time.deltaTime;
			}
		}
	}

	private void Feature_FlashingFlash (bool isFashingDefaultColor)
	{
		for (int i = 0; i < hC.myRenderer.Length; i++)
		{
			if (hC.myRenderer[i] != null)
			{
				if (isFashingDefaultColor == true)
				{
					hC.myRenderer[i].material.color = defaultColor[i];
				} else
				{
					hC.myRenderer[i].material.color = flashColor;
				}
			}
		}
	}

	/// <summary>
	/// Axes use a dead zone of one unit. For example, a target 0.5 to the right gives xDirection 0,
	/// and one 3 to the left gives -1. The distances are then stored without sign.
	/// </summary>
	private void Feature_OffsiveEnemy ()
	{
		if (isOffensive == true)
		{
			hC.xDistance = hC.target.position.x - hC.myTransform.position.x;
			hC.yDistance = hC.target.position.y - hC.myTransform.position.y;

			if (hC.xDistance >= 1f)
				hC.xDirection = 1f;
			else if (hC.xDistance <= -1f)
				hC.xDirection = -1f;
			else
				hC.xDirection = 0f;

			if (hC.yDistance >= 1f)
				hC.yDirection = 1f;
			else if (hC.yDistance <= -1f)
				hC.yDirection = -1f;
			else
				hC.yDirection = 0f;

			hC.xDistance = Mathf.Abs(hC.xDistance);
			hC.yDistance = Mathf.Abs(hC.yDistance);

			//weapon traking
			for (int i = 0; i < hC.cd.Length; i++)
			{
				if (hC.cd[i] > 0f)
				{
					hC.cd[i] = hC.cd[i] - Time.deltaTime;
				}
			}
		}
	}

	/// <summary>
	/// Disables the unit's components first, then applies the type-specific side effects before
	/// scoring and destruction.
	/// </summary>
	public void Death (bool killedByPlayer)
	{
		DisableComponent();

		//===Setting===
		if (ut_typeA == SpecifiedTypeA.seaMine)
			transform.parent.GetComponent<SeaMineExplode>().killingChildObjects = true;

		if (ut_typeB == SpecifiedTypeB.weapon_iceShooter)
			transform.parent.GetComponent<IceCube>().Unparent();

		if (hC.myNavMeshAgent != null)
			hC.myNavMeshAgent.enabled = false;

		if (ut_typeB == SpecifiedTypeB.weapon_mainBoss_bigMine)
		{
			GameObject seaMine = Resources.Load("Weapons/wp_seamine") as GameObject;

			// Four mines are launched at polar angles 54, 18, -18 and -54 degrees, each one above
			// the unit and removed after 3 s.
			for (var i = 1; i < 5; i++)
			{
				Vector3 polarPosition = PolarPosition(1f, 90f - 36f * i);

				var obj = Instantiate(seaMine, hC.myTransform.position + Vector3.up, Quaternion.Euler(0f, 0f, 0f), hC.spawnHoder);
				Rigidbody objRigidBody = obj.GetComponent<Rigidbody>();

				// Launch speed comes from the EnemyWeapon movementSpeed on the mine prefab, not
				// from this unit.
				objRigidBody.velocity = polarPosition * seaMine.GetComponent<EnemyWeapon>().movementSpeed;
				objRigidBody.angularVelocity = polarPosition * 25f;
				Destroy(obj.gameObject, 3f);
			}
		}
		
		// An airForce2 unit that dies without the player's hit skips both particles and sound.
		// Every other type always gets them.
		if (ut_typeA != SpecifiedTypeA.airForce2 || killedByPlayer == true)
		{
			// - Death Particle
			for (int i = 0; i < deathParticle.Length; i++)
			{
				var position = hC.myTransform.position + deathParticle[i].position;
				// Particles are flattened onto the z = 0 plane whatever the unit's depth.
				position.z = 0f;

				NewParticleSystem(deathParticle[i].name, position, deathParticle[i].particleScale, deathParticle[i].speed);
			}

			// - Sound effection
			if (ut_typeA == SpecifiedTypeA.submarine1 || ut_typeA == SpecifiedTypeA.submarine2 || ut_typeA == SpecifiedTypeA.airForce1 ||
				ut_typeA == SpecifiedTypeA.airForce2 || ut_typeA == SpecifiedTypeA.turret1 || ut_typeA == SpecifiedTypeA.turret2 ||
				ut_typeA == SpecifiedTypeA.iceShooter || ut_typeA == SpecifiedTypeA.seaMine || ut_typeB == SpecifiedTypeB.weapon_airForce1 ||
				ut_typeB == SpecifiedTypeB.weapon_airForce2 || ut_typeB == SpecifiedTypeB.weapon_miniBoss_dropBomb ||
				ut_typeB == SpecifiedTypeB.weapon_miniBoss_tracingMissle || ut_typeB == SpecifiedTypeB.weapon_turret2)
			{
				PlayAudio("bomb0", 1f, Random.Range(1f, 1.25f));
			}
			else if (ut_typeB == SpecifiedTypeB.weapon_submarine1 || ut_typeB == SpecifiedTypeB.weapon_submarine2 ||
					 ut_typeB == SpecifiedTypeB.weapon_turret1 || ut_typeB == SpecifiedTypeB.weapon_seaMine ||
					 ut_typeB == SpecifiedTypeB.weapon_mainBoss_bigMine || ut_typeB == SpecifiedTypeB.weapon_mainBoss_bullet ||
					 ut_typeB == SpecifiedTypeB.weapon_mainBoss_missle)
				PlayAudio("explosion" + Random.Range(0,  3) , 1f, 1f);
		}

		// - Score Calculation
		if (killedByPlayer == true)
		{
			// -1 Enemy Type
			switch (ut_typeA)
			{
				// Enemy kills by the player add both bonus time and score through InGameUI.
				// airForce3, mainBoss, iceBerg and seaFloor add nothing here.
				case SpecifiedTypeA.submarine1:
					inGameUIScript.AddTime(3f);
					inGameUIScript.AddScore(50f);
					break;

				case SpecifiedTypeA.submarine2:
					inGameUIScript.AddTime(3f);
					inGameUIScript.AddScore(50f);
					break;

				case SpecifiedTypeA.airForce1:
					inGameUIScript.AddTime(5f);
					inGameUIScript.AddScore(75f);
					break;

				case SpecifiedTypeA.airForce2:
					inGameUIScript.AddTime(5f);
					inGameUIScript.AddScore(75f);
					break;

				case SpecifiedTypeA.airForce3:
					break;

				case SpecifiedTypeA.turret1:
					inGameUIScript.AddTime(8f);
					inGameUIScript.AddScore(100f);
					break;

				case SpecifiedTypeA.turret2:
					inGameUIScript.AddTime(8f);
					inGameUIScript.AddScore(100f);
					break;

				case SpecifiedTypeA.seaMine:
					inGameUIScript.AddTime(10f);
					inGameUIScript.AddScore(150f);
					break;

				case SpecifiedTypeA.iceShooter:
					inGameUIScript.AddTime(8f);
					inGameUIScript.AddScore(150f);
					break;

				case SpecifiedTypeA.miniBoss:
					inGameUIScript.AddTime(30f);
					inGameUIScript.AddScore(500f);
					break;

				case SpecifiedTypeA.mainBoss:
					break;

				case SpecifiedTypeA.iceBerg:
					break;

				case SpecifiedTypeA.seaFloor:
					break;
			}

			// -2 Bullet Type
			switch (ut_typeB)
			{
				// Each listed projectile type adds 2 points. airForce3, airForce3b and iceShooter
				// projectiles add nothing.
				case SpecifiedTypeB.weapon_submarine1:
					inGameUIScript.AddScore(2f);
					break;

				case SpecifiedTypeB.weapon_submarine2:
					inGameUIScript.AddScore(2f);
					break;

				case SpecifiedTypeB.weapon_airForce1:
					inGameUIScript.AddScore(2f);
					break;

				case SpecifiedTypeB.weapon_airForce2:
					inGameUIScript.AddScore(2f);
					break;

				case SpecifiedTypeB.weapon_airForce3:
					break;

				case SpecifiedTypeB.weapon_airForce3b:
					break;

				case SpecifiedTypeB.weapon_turret1:
					inGameUIScript.AddScore(2f);
					break;

				case SpecifiedTypeB.weapon_turret2:
					inGameUIScript.AddScore(2f);
					break;

				case SpecifiedTypeB.weapon_seaMine:
					inGameUIScript.AddScore(2f);
					break;

				case SpecifiedTypeB.weapon_iceShooter:
					break;

				case SpecifiedTypeB.weapon_miniBoss_dropBomb:
					inGameUIScript.AddScore(2f);
					break;

				case SpecifiedTypeB.weapon_miniBoss_tracingMissle:
					inGameUIScript.AddScore(2f);
					break;

				case SpecifiedTypeB.weapon_mainBoss_missle:
					inGameUIScript.AddScore(2f);
					break;

				case SpecifiedTypeB.weapon_mainBoss_bullet:
					inGameUIScript.AddScore(2f);
					break;

				case SpecifiedTypeB.weapon_mainBoss_bigMine:
					inGameUIScript.AddScore(2f);
					break;
			}
		}

		// - Destroy Object
		if (ut_typeA == SpecifiedTypeA.airForce2)
		{
			// An airForce2 unit hides its first child and is destroyed after 3 s. Mini and main
			// bosses are not destroyed by this method at all.
			transform.GetChild(0).gameObject.SetActive(false);
			Destroy(gameObject, 3f);
		}
		else if (ut_typeA != SpecifiedTypeA.miniBoss && ut_typeA != SpecifiedTypeA.mainBoss)
			Destroy(gameObject);
	}
}
