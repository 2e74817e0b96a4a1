/*
 * Fires a two-bomb volley each time hC.cd[0] has lapsed and the target is within 40 units
 * horizontally. t2ab1 runs 110 ticks of 0.02 s. Ticks 1–30 rotate the gun toward the target side,
 * ticks 40 and 60 launch bombs through EnemyWeapon.t2ab1_bomb, and ticks 80–110 rotate it back to
 * the stored rest rotation before the counter resets.
 */
using UnityEngine;

public class Turret2 : EnemyData
{
    [Header("Individual Data")]
    [Space]
    public float cooldown_bullet;
    GameObject bulletPrefab;

    Transform gun;
    Transform firePosition;

    int fireFrame;
    float fireDirection;
    Quaternion rotation;
    Quaternion newRotation;
    Quaternion bulletStartRotation;
    Quaternion bulletEndRotation;

    void Start()
    {
        hC.cd= new float[1];
        hC.channel = new float[1];

        // The configured cooldown is lengthened by 2.5 s.
        cooldown_bullet += 2.5f;

        gun = transform.GetChild(0);
        firePosition = gun.GetChild(0);
        // The rest rotation is captured once, so every volley returns the gun to the pose it had
        // at Start.
        rotation = gun.rotation;

        bulletPrefab = Resources.Load("Weapons/" + "wp_turret2") as GameObject;
    }

    void Update()
    {
        if (hC.cd[0] <= 0 && hC.xDistance <= 40)
        {
            InvokeRepeating("t2ab1", 0f, 0.02f);
        }
    }

    void t2ab1()
    {
        fireFrame++;
        if (fireFrame == 1)
        {
            hC.cd[0] = cooldown_bullet;
            fireDirection = hC.xDirection;
            // Within 8 units the horizontal direction becomes 0 and the gun yaws to -180;
            // otherwise hC.xDirection of 1 or -1 picks a side facing of 90 or -90.
            if (hC.xDistance <= 8)
            {
                fireDirection = 0;
                newRotation = Quaternion.Euler(0, -180, 0);
                bulletStartRotation = Quaternion.Euler(45, 0, 0);
                bulletEndRotation = Quaternion.Euler(270, 0, 0);
            }
            else if (hC.xDirection == 1)
            {
                newRotation = Quaternion.Euler(0, 90, 0);
                bulletStartRotation = Quaternion.Euler(60, 270, 0);
                bulletEndRotation = Quaternion.Euler(270, 270, 0);
            }
            else if (hC.xDirection == -1)
            {
                newRotation = Quaternion.Euler(0, -90, 0);
                bulletStartRotation = Quaternion.Euler(60, 90, 0);
                bulletEndRotation = Quaternion.Euler(270, 90, 0);
            }
        }
        if (fireFrame >= 1 && fireFrame <= 30)
        {
            gun.rotation = Quaternion.Lerp(rotation, newRotation, (fireFrame / 30f));
        }
        if (fireFrame == 40 || fireFrame == 60)
        {
            Vector3 tempPos = firePosition.position;
            GameObject bomb = Instantiate(bulletPrefab, tempPos, bulletStartRotation, hC.spawnHoder);
            float xSpeed = 20;
            // myDuration equals the elapsed tick time: 0.8 s for the first bomb and 1.2 s for the
            // second.
            float myDuration = 1f * (fireFrame * .02f);
            EnemyWeapon data = bomb.GetComponent<EnemyWeapon>();
            // The horizontal speed passed is direction × 40, e.g. -40 when hC.xDirection is -1,
            // and 0 in the close case.
            data.t2ab1_bomb(fireDirection * xSpeed * 2, xSpeed, -tempPos.z, bulletStartRotation, bulletEndRotation, myDuration);
        }
        if (fireFrame >= 80 && fireFrame <= 110)
        {
            gun.rotation = Quaternion.Lerp(newRotation, rotation, ((fireFrame - 80) / 30f));
        }
        if (fireFrame == 110)
        {
            fireFrame = 0;
            CancelInvoke("t2ab1");
        }
    }
}
