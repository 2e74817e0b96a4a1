/*
 * Spawns the mini boss once, on the first frame the camera's currentX reaches 2475. It places the
 * boss at x 2400 under the enemy holder and sets the camera's stageLock to 2505.
 */
using UnityEngine;

public class SpawnMiniBoss : FunctionList {
    public GameObject miniBoss;
    Transform enemyHolder;
    bool isMiniBossSpawned;
    CameraMovement cameraScript;

    void Start()
    {
        enemyHolder = GameObject.Find("Enemy Objects").transform;
        cameraScript = GameObject.Find("Main Camera").GetComponent<CameraMovement>();
    }
	void Update () {
		if(!isMiniBossSpawned && cameraScript.currentX >= 2475)
        {
            Spawn();
        }
	}

    void Spawn()
    {
        isMiniBossSpawned = true;
        miniBoss = Instantiate(miniBoss, new Vector3(2400, 21, 0), Quaternion.Euler(0, 0, 0), enemyHolder);
        cameraScript.stageLock = 2505;
    }
}
