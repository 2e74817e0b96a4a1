/*
 * Adds projectile movement on top of the EnemyData health and death handling. Start gives some
 * weapon types a fixed launch velocity, and Update accelerates one type sideways. The public
 * launch methods store their parameters and start a matching 0.02 s repeating routine. Each
 * routine counts ticks in frame and drives the transform directly along an arc, a wobble or a
 * multi-phase missile path. Hitting a sea-floor unit that counteracts missiles, or falling below a
 * depth, destroys the projectile through TakeDamage.
 */
using UnityEngine;

public class EnemyWeapon : EnemyData
{
	//===For Torpedo===
	private float frame;
	private float sinCurve;
	private float totalFrame;
	private float xMovement;
	private float yMovement;
	private float zMovement;
	private float direction;
	private Quaternion rotation1;
	private Quaternion rotation2;
	private Quaternion rotation3;

	private void Start ()
	{
		hC.myRigidbody = GetComponent<Rigidbody>();

		// Launch velocities are set once from movementSpeed. Types not listed here keep whatever
		// velocity their spawner gives them.
		if (ut_typeB == SpecifiedTypeB.weapon_submarine1)
		{
			hC.myRigidbody.velocity = new Vector3(-movementSpeed, 0f, 0f);
			hC.myRigidbody.angularVelocity = new Vector3(movementSpeed, 0f, 0f);

		} else if (ut_typeB == SpecifiedTypeB.weapon_airForce1)
		{
			hC.myRigidbody.velocity = new Vector3(0f, -movementSpeed, 0f);

		} else if (ut_typeB == SpecifiedTypeB.weapon_submarine2)
		{
			hC.myRigidbody.velocity = new Vector3(0f, movementSpeed, 0f);
		}
	}

	private void Update()
	{
		// Adds movementSpeed per second of +x velocity, so the projectile curves sideways while
		// falling.
		if (ut_typeB == SpecifiedTypeB.weapon_airForce2)
			hC.myRigidbody.velocity = hC.myRigidbody.velocity + new Vector3(movementSpeed * Time.deltaTime, 0f, 0f);
	}

	public void t2ab1_bomb (float xSpeed, float ySpeed, float zSpeed, Quaternion rot1, Quaternion rot2, float duration)
	{
		rotation1 = rot1; rotation2 = rot2;
		xMovement = xSpeed; yMovement = ySpeed; zMovement = zSpeed;
		// Converts seconds into 0.02 s ticks. For example, a duration of 1 gives 50 ticks.
		totalFrame = duration / 0.02f;

		InvokeRepeating ("t2ab1_bomb_timer", 0f, 0.02f);
	}

	private void t2ab1_bomb_timer ()
	{
		frame = frame + 1f;

		// The phase climbs by 270°/totalFrame per tick and stops at about 4.71 rad. The vertical
		// factor therefore goes 0 to 1, back to 0, then to -1: it rises and then falls.
		if (sinCurve < 270f * Mathf.Deg2Rad)
			sinCurve = sinCurve + (270f * Mathf.Deg2Rad) / totalFrame;

		float xDirection = Mathf.Lerp(xMovement, 0f, frame / totalFrame);
		float yDirection = Mathf.Sin(sinCurve) * yMovement;

		//===減速===
		float zDirection = zMovement / totalFrame;
		// The z step spreads zMovement over totalFrame ticks and then stops, while the x speed
		// eases to zero and the rotation settles on rot2.
		if (frame >= totalFrame)
			zDirection = 0f;

		//===旋轉===
		Quaternion lerpQuat = Quaternion.Lerp (rotation1, rotation2, frame / totalFrame);
		transform.rotation = lerpQuat;

		transform.position += new Vector3 (xDirection * Time.deltaTime, yDirection * Time.deltaTime, zDirection);
	}

	public void b2ab5_bigMine (float xSpeed, float ySpeed, float zSpeed, float duration)
	{
		// Speeds are scaled by Time.deltaTime once, at the call, so each tick moves by that fixed
		// amount.
		xMovement = xSpeed * Time.deltaTime; yMovement = ySpeed * Time.deltaTime; zMovement = zSpeed * Time.deltaTime;
		totalFrame = duration / 0.02f;

		InvokeRepeating ("b2ab5_bigMine_timer", 0f, 0.02f);
	}

	private void b2ab5_bigMine_timer ()
	{
		frame = frame + 1f;

		if (sinCurve < 270f * Mathf.Deg2Rad)
			sinCurve = sinCurve + (270f * Mathf.Deg2Rad) / totalFrame;

		float yDirection = Mathf.Sin(sinCurve) * yMovement;

		transform.position += new Vector3(xMovement, yDirection, zMovement);

		// Below y -35 the mine deals 100 damage to itself with no source, so any resulting death
		// gives no score.
		if (transform.position.y <= -35f)
			TakeDamage(null, 100);
	}

	public void b1ab1_bomb (float xSpeed, float ySpeed, Quaternion rot1, Quaternion rot2, float duration)
	{
		rotation1 = rot1; rotation2 = rot2;
		xMovement = xSpeed; yMovement = ySpeed;
		totalFrame = duration / 0.02f;

		InvokeRepeating ("b1ab1_bomb_timer", 0f, 0.02f);
	}

	private void b1ab1_bomb_timer ()
	{
		frame = frame + 1f;

		if (sinCurve < 270f * Mathf.Deg2Rad)
			sinCurve = sinCurve + (270f * Mathf.Deg2Rad) / totalFrame;

		float xDirection = Mathf.Lerp(xMovement, 0f, frame / totalFrame);
		float yDirection = Mathf.Sin(sinCurve) * yMovement;
		// z speed eases from -10 to 0. The rotation below follows sin(frame * 0.5), and because
		// Quaternion.Lerp clamps t, the negative half of each cycle holds rot1.
		float zDirection = Mathf.Lerp(-10f, 0f, frame / totalFrame);

		//===旋轉===
		transform.rotation = Quaternion.Lerp(rotation1, rotation2, Mathf.Sin(frame * .5f));


		transform.position += new Vector3(xDirection * Time.deltaTime, yDirection * Time.deltaTime, zDirection * Time.deltaTime);
	}

	public void b1ab2_missle (float xSpeed, float ySpeed, float angle, Quaternion rot1, Quaternion rot2, Quaternion rot3)
	{
		rotation1 = rot1; rotation2 = rot2; rotation3 = rot3;
		direction = angle; xMovement = xSpeed; yMovement = ySpeed;

		InvokeRepeating ("b1ab2_missle_timer", 0f, 0.02f);
	}

	private void b1ab2_missle_timer()
	{
		frame = frame + 1f;

		// Ticks 1–20 turn from rot1 to rot2 while moving 0.1 × direction in x and yMovement / 20
		// in y per tick.
		if (frame <= 20f)
		{
			// - 旋轉並移動 -
			Quaternion lerpQuat = Quaternion.Lerp(rotation1, rotation2, frame / 20f);
			hC.myTransform.rotation = lerpQuat;

			hC.myTransform.position += new Vector3 (direction * 2f / 20f, yMovement / 20f, -10f * Time.deltaTime);
		}

		if (frame == 21f)
		{
			hC.myTransform.position += new Vector3 (xMovement * direction *Time.deltaTime, 0f, 0f);

			// The integer Random.Range(3, 9) draws 3–8. Until hC.xDistance is within that range,
			// frame is reset to 20, so the next tick repeats this cruise step.
			if (hC.xDistance <= Random.Range(3, 9) || direction == 0f)
			{
				frame = 22f;
			} else
			{
				frame = 20f;
			}
		}

		// Ticks 22–42 turn toward rot3, ease x speed to zero and drop yMovement / 20 per tick.
		if (frame >= 22f && frame <= 42f)
		{
			// - 旋轉並移動 -
			Quaternion lerpQuat = Quaternion.Lerp(rotation2, rotation3, (frame - 22f) / 20f);
			hC.myTransform.rotation = lerpQuat;

			float direction2 = Mathf.Lerp (xMovement * direction *Time.deltaTime, 0f, (frame - 22f) / 20f);
			hC.myTransform.position += new Vector3 (direction2, -yMovement / 20f, 0f);
		}

		// After the turn, the missile falls at 20 units per second until something destroys it.
		if (frame > 42f)
		{
			hC.myTransform.position += new Vector3 (0f, -20f * Time.deltaTime, 0f);
		}
	}

	private void OnTriggerEnter (Collider other)
	{
		if (other.CompareTag("Enemy"))
		{
			//===其他物件是否有作用===
			EnemyData otherEnemyScript = other.gameObject.GetComponent<EnemyData>();

			// Only sea-floor units flagged counteractMissle destroy the projectile. Other enemies
			// are passed through.
			if (otherEnemyScript.ut_typeA == SpecifiedTypeA.seaFloor && otherEnemyScript.counteractMissle == true)
			{
				TakeDamage(null, 100);
			}
		}
	}
}
