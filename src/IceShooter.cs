/*
 * Runs a freezing beam as a step machine. Update schedules IceBeam every 0.02 s, and hC.channel[0]
 * counts the steps. The beam first grows forward until it hits Ground. It then grows back toward
 * the shooter, placing ice cubes and freezing a player it crosses. At the end, the cube holder
 * gets an IceCube script.
 */
using UnityEngine.UI;
using UnityEngine;

public class IceShooter : EnemyData
{
    [Space]
    [Space]
    [Header("Individual Data")]
    public GameObject iceCubePrefab;
    public float iceCubeHealth;
    public float cooldown_iceBeam;

    private Ray myRay;
    private RaycastHit hit;

    private LineRenderer myLine;

    private AudioSource myAudio;

    private float beamLength;
    private float beamLength_reverse;
    private GameObject iceCubeHoder;

    private void Start()
    {
        hC.cd = new float[1];
        hC.channel = new float[1];
        myRay = new Ray();
        myLine = GetComponent<LineRenderer>();
        myAudio = GetComponent<AudioSource>();
        
    }

    private void Update()
    {
        // IceBeam's first tick sets cd[0] to 3600, which keeps this check from starting another
        // beam until IceCube writes cooldown_iceBeam back.
        if (hC.cd[0] <= 0 && hC.xDistance <= 20)
        {
            InvokeRepeating("IceBeam", 0f, 0.02f);
        }
    }

    private void IceBeam()
    {
        hC.channel[0]++;

        float attack_step = hC.channel[0];

        if (attack_step == 1f)
        {
            hC.cd[0] = 3600f;
            myAudio.Play();
            iceCubeHoder = new GameObject();

            myRay.origin = hC.myTransform.position;
            myRay.direction = hC.myTransform.forward;
            GetComponent<SphereCollider>().enabled = false;

            iceCubeHoder.transform.parent = transform;
        }

        // Each step-2 tick lengthens the beam by 2 units from the fixed origin. A miss resets
        // channel to 1, so the next increment lands on 2 again. For example, with Ground 7 units
        // away, lengths 2, 4 and 6 miss and 8 hits.
        if (attack_step == 2f)
        {
            beamLength += 2f;
            myLine.SetPosition(1, new Vector3(0f, 0f, beamLength));
            Debug.DrawRay(myRay.origin, myRay.direction * beamLength, Color.red);

            if (Physics.Raycast(myRay, out hit, beamLength, LayerMask.GetMask("Ground")))
            {
                PlayAudio("freezing0", 1f, 1f);
                // Turning the ray around at the hit point makes step 3 cast from the ground back
                // toward the shooter.
                myRay.origin = hit.point;
                myRay.direction = -hC.myTransform.forward;

                Instantiate(iceCubePrefab, hit.point, Quaternion.Euler(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360)), iceCubeHoder.transform);
            }
            else
            {
                hC.channel[0] = 1;
            }
        }

        if (attack_step == 3f)
        {
            beamLength_reverse += 2f;

            // Resetting channel to 2 keeps step 3 repeating until the reverse length reaches
            // beamLength; a beamLength of 8 ends after four ticks, at 2, 4, 6 and 8.
            if (beamLength_reverse >= beamLength)
            {
                GameObject iceCube3 = Instantiate(iceCubePrefab, hC.myTransform.position, Quaternion.Euler(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360)), iceCubeHoder.transform);
                iceCube3.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

                myLine.SetPosition(0, Vector3.zero);
                myLine.SetPosition(1, Vector3.zero);

                // Clearing channel and both lengths lets the next beam start at step 1 with a
                // zero-length line.
                iceCubeHoder.AddComponent<IceCube>().theShooter = GetComponent<SphereCollider>();
                hC.channel[0] = 0f;
                beamLength = 0f;
                beamLength_reverse = 0f;
                CancelInvoke("IceBeam");
            }
            else
            {
                hC.channel[0] = 2;
            }

            if (Physics.Raycast(myRay, out hit, beamLength_reverse, LayerMask.GetMask("PlayerObject")))
            {
                PlayerMovement playerMove = hit.collider.GetComponent<PlayerMovement>();

                if (playerMove != null && !playerMove.isFrozen)
                {
                    playerMove.Freezing();
                }
            }
            
            Vector3 lastPoint = myRay.origin + myRay.direction * beamLength_reverse;
            Instantiate(iceCubePrefab, lastPoint, Quaternion.Euler(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360)), iceCubeHoder.transform);
            Debug.DrawRay(myRay.origin, myRay.direction * beamLength_reverse, Color.red);
        }
    }
}
