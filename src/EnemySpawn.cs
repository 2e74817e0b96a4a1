/*
 * Spawns enemy groups around the camera while the camera's stage progress lies inside a group's
 * configured ranges. Start clamps each group's settings and gives each group its own parent
 * object, whose child count is then read as the number of live members. Update keeps each group
 * either continual or wave. A 2 s repeating check then calls Spawn, which places the new enemies
 * in a box near the camera chosen by spawn type, laid out as a line, a jet formation or random
 * points.
 */
using UnityEngine;

[System.Serializable]
public class SpawnObjectDetail 
{
	public SpawnType spawnType;
	public GameObject reference;
	public Vector2[] spawnPoint;
	/// <summary>
	/// Parent object created in FixMaximumAmount. Its childCount is read as the group's live enemy
	/// count.
	/// </summary>
	[HideInInspector] public Transform spawnHoder;

	[Header("--------------------Select One Only--------------------")]
	public bool spawnContinually;
	public int quantityAtOnce;

	public int remaningAmount;
	public int maximumAmount;
	/// <summary>
	/// 1 means continual spawning and 2 means wave spawning. Update uses it to keep the two flags
	/// mutually exclusive.
	/// </summary>
	[HideInInspector] public int spawnTypeIndex;

	public bool spawnWave;
	public int quantityAtWave;
	public float spawnCooldown;
	public float spawnCooldown_timer;

	/// <summary>
	/// Camera height band in which this group may spawn. Types not set in FixMaximumAmount keep
	/// both values at 0.
	/// </summary>
	[HideInInspector] public float lowestHeight;
	[HideInInspector] public float heighestHeight;
}

public class EnemySpawn : FunctionList
{
	[Header("Spawn Object Detail")]
	public Transform mainEnemyObjectHolder;
	public SpawnObjectDetail[] spawn;

	[Header("Game Stage Recored")]
	public CameraMovement myCamera;
	public float gameStage;

	//===Other===
	private Quaternion quaternionZero;

	private void Start ()
	{
		quaternionZero = Quaternion.Euler(0f, 0f, 0f);
		FixMaximumAmount();

		InvokeRepeating("EveryTwoSeconds", 0f, 2f);
	}

	//===一開始時，搬運作業===
	private void FixMaximumAmount()
	{
		// For each group: raise a nonzero maximumAmount to at least quantityAtOnce (for example 2
		// becomes 5 when quantityAtOnce is 5), create its parent object, and fix its mode and
		// height band.
		for (var i = 0; i < spawn.Length; i++)
		{
			//To See If The Maximum Amount Is Lagger Or Equal To Spawned Object Amount At Once.
			if (spawn[i].maximumAmount != 0 && spawn[i].maximumAmount < spawn[i].quantityAtOnce)
				spawn[i].maximumAmount = spawn[i].quantityAtOnce;


			// - setup spawnObjectParent -
			GameObject spawnObjectParent = new GameObject();
			spawnObjectParent.transform.parent = mainEnemyObjectHolder.transform;
			spawnObjectParent.name = "Spawn Array " + (i+1) + "'s Parent";
			// Spawned enemies are parented here, so destroyed ones drop out of the live count
			// automatically.
			spawn[i].spawnHoder = spawnObjectParent.transform;


			// - setup spawnTypeIndex -
			if (spawn[i].spawnContinually)
			{
				// If both flags were ticked, continual spawning wins and the wave flag is cleared.
				spawn[i].spawnTypeIndex = 1;
				spawn[i].spawnWave = false;
			}
			else
				spawn[i].spawnTypeIndex = 2;


			// - setup lowest height, heighest height -
			switch (spawn[i].spawnType)
			{
				case SpawnType.submarine:
					spawn[i].lowestHeight = -5f;
					spawn[i].heighestHeight = 30f;
					break;

				case SpawnType.submarine2:
					spawn[i].lowestHeight = -5f;
					spawn[i].heighestHeight = 30f;
					break;

				case SpawnType.helicopter:
					spawn[i].lowestHeight = 0f;
					spawn[i].heighestHeight = 50f;
					break;

				case SpawnType.jet:
					spawn[i].lowestHeight = 0f;
					spawn[i].heighestHeight = 50f;
					break;
			}
		}
	}

	//===偵測數值，有關spawnTypeIndex - 持續性或集體性===
	private void Update()
	{
		// Mirrors the camera's progress value for display. The spawn decisions below read
		// gameStage_now directly instead.
		gameStage = myCamera.gameState_percentage;

		for (var i = 0; i < spawn.Length; i++)
		{
			// Ticking the flag for the other mode switches the index. The index then forces the
			// pair of flags back to exactly one true.
			if (spawn[i].spawnContinually == true && spawn[i].spawnTypeIndex == 2)
			{
				spawn[i].spawnTypeIndex = 1;

			}  else if (spawn[i].spawnWave == true && spawn[i].spawnTypeIndex == 1) {

				spawn[i].spawnTypeIndex = 2;
			}

			if (spawn[i].spawnTypeIndex == 1)
			{
				spawn[i].spawnWave = false;
				spawn[i].spawnContinually = true;

			} else if (spawn[i].spawnTypeIndex == 2)
			{
				spawn[i].spawnWave = true;
				spawn[i].spawnContinually = false;
			}
		}
	}

	/// <summary>
	/// Runs every 2 s, which is why the cooldown below is reduced by 2 per call.
	/// </summary>
	private void EveryTwoSeconds()
	{
		// The cooldown below is only lowered on calls where the group is in range and has no live
		// members.
		for (var i = 0; i < spawn.Length; i++)
		{
			//===看敵機是否該生成在畫面中===
			bool spawnNow = false;
			float currentGameStage = myCamera.gameStage_now;

			for (var a = 0; a < spawn[i].spawnPoint.Length; a++)
			{
				// Each spawnPoint is an inclusive [x, y] range of camera stage. Any one match
				// enables the group.
				if (currentGameStage >= spawn[i].spawnPoint[a].x && currentGameStage <= spawn[i].spawnPoint[a].y)
					spawnNow = true;
			}

			//===生成判斷===
			if (spawnNow == true)
			{
				spawn[i].remaningAmount = spawn[i].spawnHoder.childCount;

				if (spawn[i].spawnWave == true && spawn[i].remaningAmount == 0) {
					// Example: spawnCooldown 6 gives 6, 4, 2, 0 on successive empty-group calls,
					// so the next wave comes on the fourth call after the group empties.
					if (spawn[i].spawnCooldown_timer <= 0f) {
						if (myCamera.currentY >= spawn[i].lowestHeight && myCamera.currentY <= spawn[i].heighestHeight)
						{
							Spawn(i, spawn[i].quantityAtWave, true);
							spawn[i].spawnCooldown_timer = spawn[i].spawnCooldown;
						}
					}
					else
						spawn[i].spawnCooldown_timer = spawn[i].spawnCooldown_timer - 2f;
				}

				if (spawn[i].spawnContinually == true && spawn[i].maximumAmount > spawn[i].remaningAmount &&
					myCamera.currentY >= spawn[i].lowestHeight && myCamera.currentY <= spawn[i].heighestHeight)
				{
					// Tops up toward the maximum. For example, quantityAtOnce 3, maximum 5 and 4
					// alive gives Clamp(3, 1, 1) = 1. A maximum of 0 blocks continual spawning
					// because the condition above fails.
					int spawnAmount = Mathf.Clamp(spawn[i].quantityAtOnce, 1, spawn[i].maximumAmount - spawn[i].remaningAmount);
					Spawn(i, spawnAmount, false);
				}
			}
		}
	}

	//===生成物件===
	private void Spawn (int whichGroup, int amount, bool Iswave)
	{
		//===怪物表列===
		float beginX = myCamera.currentX;
		float endX = myCamera.currentX;
		float beginY = myCamera.currentY;
		float endY = myCamera.currentY;

		// Submarines spawn at a fixed x 60 ahead of the camera and y from -5 to 20. Helicopters
		// spawn within 20 either side at y 60, and jets within 50 either side at y 40.
		switch (spawn[whichGroup].spawnType)
		{
			case SpawnType.submarine:
				beginX = beginX + 60f;
				endX = endX + 60f;
				beginY = -5f;
				endY = 20f;
				break;

			case SpawnType.submarine2:
				beginX = beginX + 60f;
				endX = endX + 60f;
				beginY = -5f;
				endY = 20f;
				break;

			case SpawnType.helicopter:
				beginX = beginX - 20f;
				endX = endX + 20f;
				beginY = 60f;
				endY = 60f;
				break;

			case SpawnType.jet:
				beginX = beginX - 50f;
				endX = endX + 50f;
				beginY = 40f;
				endY = 40f;
				break;
		}


		//===生成整個陣列===
		if (Iswave == true)
		{
			if (spawn[whichGroup].spawnType == SpawnType.jet)
			{
				//--對敵機型態-jet的處理方式--
				float[] xArray = { beginX, endX, endX };
				// The integer Random.Range(0, 2) yields index 0 or 1, so the leader starts at
				// beginX or endX.
				Vector3 leaderPosition = new Vector3(xArray[Random.Range(0, 2)], beginY, 0f);
				
				for (var i = 0; i < amount; i++)
				{
					// Members sit on a radius-6 circle at equal angles. For example, amount 4
					// gives 0, 90, 180 and 270 degrees.
					Vector3 teamPosition = leaderPosition + PolarPosition (6f, i * (360f / amount));

					var obj = Instantiate (spawn[whichGroup].reference, teamPosition, quaternionZero);
					obj.transform.parent = spawn[whichGroup].spawnHoder;
				}
			}
			else
			{
				//--其他敵機型態的處理方式--
				float xChange = endX - beginX;
				float yChange = endY - beginY;

				// Evenly spaces members from begin to end. A 5-helicopter wave has an x step of 40
				// / 4 = 10, giving camera x -20, -10, 0, 10 and 20. A single member gets step 0
				// and sits at beginX.
				float xFrequency = amount > 1 ? xChange / (amount - 1) : 0f;
				float yFrequency = amount > 1 ? yChange / (amount - 1) : 0f;

				for (var i = 0; i < amount; i++)
				{
					var position = new Vector3(beginX + xFrequency * i, beginY + yFrequency * i, 0f);

					var obj = Instantiate(spawn[whichGroup].reference, position, quaternionZero);
					obj.transform.parent = spawn[whichGroup].spawnHoder;
				}
			}

		} else
		{

			//===生成隨機單一敵機===
			if (spawn[whichGroup].spawnType == SpawnType.jet)
			{
				for (var i = 0; i < amount; i++)
				{
					//--對敵機型態-jet的處理方式--
					float[] xArray = { beginX, endX };
					var position = new Vector3(xArray[Random.Range(0, 2)], beginY, 0f);

					var obj = Instantiate(spawn[whichGroup].reference, position, quaternionZero);
					obj.transform.parent = spawn[whichGroup].spawnHoder;
				}

			} else
			{
				for (var i = 0; i < amount; i++)
				{
					//--其他敵機型態的處理方式--
					var position = new Vector3(Random.Range(beginX, endX), Random.Range(beginY, endY), 0f);

					var obj = Instantiate(spawn[whichGroup].reference, position, quaternionZero);
					obj.transform.parent = spawn[whichGroup].spawnHoder;
				}
			}
		}
	}
}
