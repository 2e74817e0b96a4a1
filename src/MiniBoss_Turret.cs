/*
 * Each frame, yaws the turret toward its target; Shoot starts a 100-tick sequence that tilts the
 * gun, fires one missile from a created fire-position child, and tilts back. MiniBoss assigns
 * prefab, spawnHolder and targetTransform, and calls Shoot only while ready is true.
 */
using UnityEngine;

public class MiniBoss_Turret : FunctionList {
    public GameObject prefab;
    Transform myTransform;
    Transform myTurret, myGunBarrel;
    public Transform spawnHolder, targetTransform;
    float frame;
    public bool ready = true;

    void Start()
    {
        myTransform = transform;
        myTurret = myTransform.GetChild(0);
        // The fire point is a new empty object under the turret child, so it follows the tilt;
        // missiles spawn at its position with z set to 0.
        myGunBarrel = new GameObject().transform;
        myGunBarrel.name = "fire position";
        myGunBarrel.parent = myTurret.transform;
        myGunBarrel.localPosition = new Vector3(0, -1.5f, 0.47f);
    }
    void Update()
    {
        float angle = GetAngleBetweenVectors(myTransform.position, targetTransform.position);
        transform.localRotation = Quaternion.Euler(0, (Mathf.Abs(angle)), 0);
    }

    public void Shoot()
    {
        ready = false;
        InvokeRepeating("Shoot_Timer", 0.0f, 0.02f);
    }

    void Shoot_Timer()
    {
        frame++;

        // Timeline at 0.02 s: ticks 1 to 30 tilt from -90 to -135 degrees, tick 35 fires, ticks 60
        // to 90 tilt back, and tick 100 frees the turret, so each shot keeps it busy for 2 s.
        if (frame <= 30)
        {
            myTurret.localRotation = Quaternion.Euler(Mathf.Lerp(-90, -135, frame / 30), 0, 0);
        }
        if (frame == 35)
        {
            Vector3 pos = myGunBarrel.position; pos.z = 0;
            GameObject spawned = Instantiate(prefab, pos, myTurret.rotation, spawnHolder);
            EnemyWeapon script = spawned.GetComponent<EnemyWeapon>();
            int rotationLockControl = 0;
            float xDistance = targetTransform.position.x - myTransform.position.x;
            Quaternion thisRot = spawned.transform.rotation;
            Quaternion rotationLock1 = new Quaternion();
            Quaternion rotationLock2 = new Quaternion();
            // The target's x offset picks the lock: -1 when it is at least 2 units to the left, 1
            // when at least 2 to the right, otherwise 0 for the band in between.
            if(xDistance <= -2){
                rotationLockControl = -1;
                rotationLock1 = Quaternion.Euler(0, 0, 270);
                rotationLock2 = Quaternion.Euler(0, 0, 360);
            } else if (xDistance >= 2){
                rotationLockControl = 1;
                rotationLock1 = Quaternion.Euler(0, 0, 90);
                rotationLock2 = Quaternion.Euler(0, 0, 0);
            }else {
                rotationLockControl = 0;
                rotationLock1 = Quaternion.Euler(90, 0, 0);
                rotationLock2 = Quaternion.Euler(0, 0, 0);
            }
            script.b1ab2_missle(20, 4, rotationLockControl, thisRot, rotationLock1, rotationLock2);
            PlayAudio("shoot1", 1, Random.Range(1, 1.2f));
        }

        if (frame >= 60 && frame <= 90)
        {
            myTurret.localRotation = Quaternion.Euler(Mathf.Lerp(-135, -90, (frame - 60) / 30), 0, 0);
        }

        if (frame == 100)
        {
            frame = 0;
            ready = true;
            CancelInvoke("Shoot_Timer");
        }
    }
}
