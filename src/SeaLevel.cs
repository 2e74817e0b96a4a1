/*
 * Acts as a water-surface trigger, storing the object's starting height as the sea level used to
 * place splash effects. A player missile entering while its moveType is Down splashes and has
 * Death(false) called on it. An object carrying both EnemyData and EnemyWeapon is checked against
 * a fixed set of weapon types. Each weapon in that set splashes two units below the surface. Some
 * of them then take 100 damage, others only have their AudioSource stopped, and the rest just
 * splash.
 */
using UnityEngine;

public class SeaLevel : FunctionList
{
    float seaLevel;

    void Start()
    {
        seaLevel = transform.position.y;
    }

    void OnTriggerEnter(Collider other)
    {
        EnemyData myData = other.GetComponent<EnemyData>();
        MissleMovement player = other.GetComponent<MissleMovement>();
        if(player != null)
        {
            if(player.moveType == PlayerMissleType.Down)
            {
                PlayAudio("water" + Random.Range(0, 2), 1f, 1f);
                // The player splash is placed at z 0, while enemy splashes below keep the object's
                // own z.
                NewParticleSystem("water splash01", new Vector3(other.transform.position.x, seaLevel, 0), new Vector3(1.5f,1.5f,1.5f), 1f);
                player.Death(false);
            }
        }
        if (myData != null)
        {
            EnemyWeapon enemyBullet = other.GetComponent<EnemyWeapon>();
            if (enemyBullet != null)
            {
                SpecifiedTypeB mySTb = enemyBullet.ut_typeB;
                if (mySTb == SpecifiedTypeB.weapon_airForce1 ||
                    mySTb == SpecifiedTypeB.weapon_miniBoss_dropBomb ||
                    mySTb == SpecifiedTypeB.weapon_miniBoss_tracingMissle ||
                    mySTb == SpecifiedTypeB.weapon_turret2 ||
                    mySTb == SpecifiedTypeB.weapon_seaMine ||

                    mySTb == SpecifiedTypeB.weapon_submarine2 ||
                    mySTb == SpecifiedTypeB.weapon_turret1 ||
                    mySTb == SpecifiedTypeB.weapon_mainBoss_bullet ||
                    mySTb == SpecifiedTypeB.weapon_mainBoss_bigMine
                    )
                {
                    PlayAudio("water" + Random.Range(0, 2), 1f, 1f);
                    NewParticleSystem("water splash01", new Vector3(other.transform.position.x, seaLevel - 2, other.transform.position.z), new Vector3(1.5f, 1.5f, 1.5f), 1f);
                    // Sea mines, second-submarine shots, first-turret bullets and main-boss
                    // bullets take 100 damage; the tracing missile and big mine match neither
                    // check and only splash.
                    if(mySTb == SpecifiedTypeB.weapon_seaMine 
                        || mySTb == SpecifiedTypeB.weapon_submarine2
                        || mySTb == SpecifiedTypeB.weapon_turret1
                        || mySTb == SpecifiedTypeB.weapon_mainBoss_bullet)
                    {
                        enemyBullet.TakeDamage(null, 100);
                    }
                    // These weapons take no damage here; only their AudioSource is stopped.
                    if (mySTb == SpecifiedTypeB.weapon_airForce1 ||
                        mySTb == SpecifiedTypeB.weapon_miniBoss_dropBomb ||
                        mySTb == SpecifiedTypeB.weapon_turret2)
                    {
                        AudioSource myAudioSource = enemyBullet.GetComponent<AudioSource>();
                        myAudioSource.Stop();
                    }
                }
            }
        }
    }
}
