/*
 * Runs a turret in three timed stages chained through hC.channel counters. First comes a 25-tick
 * rise that lifts the gun and collider centre by 4.5 units once the target is within 40 units on
 * both axes. After that it runs repeated aim turns, each followed by a three-shot burst when the
 * target is within 50 units. t1ab2 lerps the gun's z rotation over 30 ticks, then starts t1ab3,
 * which fires every 0.25 s along aim.forward at speed 80.
 */
using UnityEngine;

public class Turret1 : EnemyData
{
    [Header("Individual Data")]
    [Space]
    public float cooldown_turn;
    public float cooldown_bullet;
    GameObject bulletPrefab;

    bool isActivated;
    Quaternion oldRot;
    Quaternion newRot;

    Transform gun;
    Transform aim;
    Transform fire;

    SphereCollider myCollider;

    void Start()
    {
        hC.cd = new float[3];
        hC.channel = new float[3];

        myCollider = GetComponent<SphereCollider>();
        // The burst cooldown is lengthened by 1.5 s over the configured value.
        cooldown_bullet += 1.5f;

        gun = transform.GetChild(0).GetChild(0);
        aim = gun.GetChild(0);
        fire = gun.GetChild(1);

        bulletPrefab = Resources.Load("Weapons/" + "wp_turret1") as GameObject;
    }

    void Update()
    {
        if (!isActivated && hC.xDistance <= 40 && hC.yDistance <= 40 && hC.channel[0] == 0)
        {
            InvokeRepeating("t1ab1", 0f, 0.02f);
        }
        else if (isActivated && hC.cd[1] <= 0)
        {
            InvokeRepeating("t1ab2", 0f, 0.02f);
        }
    }

    void t1ab1()
    {
        hC.channel[0]++;
        float now = hC.channel[0];
        int maxFrame = 25;
        float gunZ = 4.5f / maxFrame;
        float bodyZ = 4.5f / maxFrame;
        gun.position += new Vector3(0f, gunZ, 0);
        myCollider.center += new Vector3(0f, bodyZ, 0);

        if (now == 1)
        {
            PlayAudio("turning0", .75f, 2f);
        }
        if (now == maxFrame)
        {
            isActivated = true;
            CancelInvoke("t1ab1");
        }
    }
    void t1ab2()
    {
        hC.channel[1]++;
        float now = hC.channel[1];
        int maxFrame = 30;

        if (now == 1)
        {
            float z = gun.rotation.eulerAngles.z;

            // The angle is offset by 190, and any result under 250 is replaced by 0, e.g. a raw 40
            // gives 230 and becomes 0.
            float angle = GetAngleBetweenVectors(hC.myTransform.position, hC.target.position) + 190f;
            if (angle < 250)
            {
                angle = 0;
            }
            oldRot = Quaternion.Euler(0f, 0f, z);
            newRot = Quaternion.Euler(0f, 0f, angle);
            // The cooldown covers the 30-tick, 0.6 s turn plus cooldown_turn.
            hC.cd[1] = cooldown_turn + maxFrame * 0.02f;
            // Already aimed: stop early with a short cooldown, and the next turn starts afresh.
            if(z == angle)
            {
                hC.cd[1] = 0.1f;
                hC.channel[1] = 0;
                CancelInvoke("t1ab2");
            }
        }
        gun.rotation = Quaternion.Lerp(oldRot, newRot, now / maxFrame);

        // The counter passes maxFrame on tick 31, one tick after the lerp reached newRot, and only
        // then does the burst check run.
        if (now > maxFrame)
        {
            hC.channel[1] = 0;
            CancelInvoke("t1ab2");
            if (hC.cd[2] <= 0 && hC.xDistance <= 50 && hC.yDistance <= 50)
            {
                hC.cd[2] = cooldown_bullet;
                InvokeRepeating("t1ab3", 0, 0.25f);
            }
        }
    }
    void t1ab3()
    {
        hC.channel[2]++;
        // aim is pointed at fire before each shot, so aim.forward follows the barrel line.
        aim.LookAt(fire);
        float now = hC.channel[2];
        Vector3 temp = fire.position;
        GameObject b = Instantiate(bulletPrefab, temp, gun.rotation, hC.spawnHoder);
        Rigidbody bullet = b.GetComponent<Rigidbody>();
        bullet.velocity = aim.forward * 80;
        Destroy(b, 3f);
        PlayAudio("shoot0", 1f, 2f);
        // Three shots per burst, at 0, 0.25 and 0.5 s.
        if (now == 3)
        {
            hC.channel[2] = 0;
            CancelInvoke("t1ab3");
        }
    }
}
