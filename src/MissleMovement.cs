/*
 * Drives a player-fired projectile in one of four modes chosen by moveType. It can rise with
 * growing upward speed, or rise on its given velocity until a height cap. It can also fly forward
 * spinning until it passes the camera's right limit, or fall as a swinging bomb. Start caches the
 * rigidbody, score UI and camera script, and Update steers only while the game is not paused.
 * Trigger hits damage enemies and icebergs, and Death plays the mode's sound and smoke or fire
 * before destroying the object.
 */
using System;
using UnityEngine;

public class MissleMovement : UnitTag
{
    [Header("States")]
    public PlayerMissleType moveType;

    private Rigidbody myRigidboy;
    private float dropBoomRotationZ;

    private InGameUI inGameUIScript;
    private CameraMovement cameraScript;

    void Start()
    {
        dropBoomRotationZ = 0;
        myRigidboy = GetComponent<Rigidbody>();
        inGameUIScript = GameObject.Find("Script Holder").GetComponent<InGameUI>();
        cameraScript = GameObject.Find("Main Camera").GetComponent<CameraMovement>();

        switch (moveType)
        {
            case PlayerMissleType.Upward:

                break;

            case PlayerMissleType.Upward2:

                break;

            case PlayerMissleType.Forward:

                // Forward missiles are given a spin around the x axis.
                myRigidboy.angularVelocity = new Vector3(1f, 0f, 0f) * 100f;

                break;

            case PlayerMissleType.Down:

                break;
        }
    }

    void Update()
    {
        if (!FunctionList.isPaused)
        {
            switch (moveType)
            {
                case PlayerMissleType.Upward:
                    // Adds 1 to upward velocity every unpaused frame, so the missile keeps
                    // accelerating.
                    myRigidboy.velocity += new Vector3(0f, 1f, 0f);
                    break;

                case PlayerMissleType.Upward2:
                    // Above height 50 the object is destroyed directly, skipping Death and its
                    // sound and smoke.
                    if (transform.position.y > 50)
                    {
                        Destroy(this.gameObject);
                    }
                    break;

                case PlayerMissleType.Forward:
                    myRigidboy.velocity += new Vector3(1f, 0f, 0f);

                    // Passing 4 units beyond the camera's right limit removes it through
                    // Death(false), which plays no effect.
                    if(transform.position.x > (cameraScript.maxX + 4f))
                    {
                        Death(false);
                    }

                    break;

                case PlayerMissleType.Down:
                    // The phase advances 2.5 radians per second and the sine maps it to a tilt
                    // between -45 and 45 degrees about z, one full swing roughly every 2.5 s (2π /
                    // 2.5).
                    dropBoomRotationZ += Time.deltaTime * 2.5f;
                    Quaternion qua = Quaternion.Euler(0, 0, Mathf.Sin(dropBoomRotationZ) * 45);
                    myRigidboy.MoveRotation(qua);
                    break;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Every enemy hit takes 1 damage, but the missile only dies when that enemy has
        // counteractMissle set, so otherwise it flies on.
        if (other.CompareTag("Enemy"))
        {
            EnemyData enemyData = other.gameObject.GetComponent<EnemyData>();

            enemyData.TakeDamage(this.gameObject, 1);
            if(enemyData.ut_typeA != SpecifiedTypeA.seaFloor)
            {
                // Hits on turret2 enemies add an extra fire burst at the missile.
                if (enemyData.ut_typeA == SpecifiedTypeA.turret2)
                {
                    NewParticleSystem("fire04", this.transform.position, new Vector3(30f, 30f, 30f), 1.5f);
                }
            }


            if (enemyData.counteractMissle)
            {
                Death(true);
            }
        }

        if (other.CompareTag("IceBerg"))
        {
            // The IceBerg script sits two levels above the collider that was hit.
            GameObject iceBerg = other.transform.parent.transform.parent.gameObject;
            IceBerg iceBergScript = iceBerg.GetComponent<IceBerg>();

            // Each iceberg hit scores 20 and always ends the missile.
            inGameUIScript.AddScore(20);
            iceBergScript.TakeDamage(1);
            Death(true);
        }
    }

    public void Death(bool hit)
    {
        // Bubble trails are detached first so they fade out instead of vanishing with the missile.
        if(moveType == PlayerMissleType.Upward)
        {
            PlayerMissleBubbleRemove();
        }

        if (hit)
        {
            switch (moveType)
            {
                case PlayerMissleType.Upward:
                    // Random.Range(0, 3) on ints picks clip explosion0, explosion1 or explosion2.
                    PlayAudio("explosion" + UnityEngine.Random.Range(0, 3), 1f, 1f);
                    NewParticleSystem("smoke01", new Vector3(this.transform.position.x, this.transform.position.y, 0f), new Vector3(4.5f, 4.5f, 4.5f), 2f);
                    break;

                case PlayerMissleType.Upward2:
                    PlayAudio("explosion" + UnityEngine.Random.Range(0, 3), 1f, 1f);
                    NewParticleSystem("smoke01", new Vector3(this.transform.position.x, this.transform.position.y, 0f), new Vector3(4.5f, 4.5f, 4.5f), 2f);
                    break;

                case PlayerMissleType.Forward:
                    PlayAudio("explosion" + UnityEngine.Random.Range(0, 3), 1f, 1f);
                    NewParticleSystem("smoke01", new Vector3(this.transform.position.x, this.transform.position.y, 0f), new Vector3(4.5f, 4.5f, 4.5f), 2f);
                    break;

                case PlayerMissleType.Down:
                    PlayAudio("bomb0", 1f, 1f);
                    // The bomb's fire is raised 1.25 units; every death effect is placed at z 0.
                    NewParticleSystem("fire02", new Vector3(this.transform.position.x, this.transform.position.y + 1.25f, 0f), new Vector3(6f, 6f, 6f), 3f);
                    break;
            }
        }

        // Runs whether or not the missile hit, so Death(false) is a silent removal.
        Destroy(this.gameObject);
    }
}
