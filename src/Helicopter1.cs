using UnityEngine;

/// <summary>
/// Climbs by heightAdjust over the first 25 ticks, then chases the player along x and drops a bomb
/// each time travelled distance reaches bombGap * movementSpeed.
/// </summary>
public class Helicopter1 : EnemyData
{
    [Space]
    [Header("Individual Data")]
    public float heightAdjust;

    public float bombGap;

    private GameObject bombPrefab;

    private bool isActivated = false;

    private float oldHeight;
    private float newHeight;
    private float h1ab2_oldX;
    private float h1ab2_newX;
    private float rotate_oldY;
    private float rotate_newY;
    private float rotate_frame = 0;
    private float rotate_count = 0;
    private float h1ab2_travelledDistance;

    private Transform propeller;

    private void Start()
    {
        // Three slots are allocated, though only channel[0] is used here, as the climb tick
        // counter.
        hC.cd = new float[3];
        hC.channel = new float[3];

        // Runs every 0.02 s and cancels itself on tick 25, so the climb lasts about 0.5 s.
        InvokeRepeating("h1ab1", 0f, 0.02f); //Determine H. #1's height for attacking. Only use once.
        propeller = transform.GetChild(0).GetChild(1);
        bombPrefab = Resources.Load("Weapons/wp_air force1") as GameObject;
    }

    private void Update()
    {
        if (isActivated) //Only invoke after determing H. #1's attack height which would be done at Start only.
        {
            //Ability 1 code.
            if (hC.xDistance >= 2f) //NavMeshAgent set target first until he reached near your target.
            {
                // Aims 10 units past the player in the current x direction, so the helicopter
                // overshoots and turns back; y is fixed at -50 and the height comes from
                // baseOffset.
                Vector3 destination = new Vector3(hC.target.position.x + 10f * hC.xDirection, -50f, 0f);
                
                hC.myNavMeshAgent.SetDestination(destination);
                hC.myNavMeshAgent.speed = movementSpeed / 1f;
            }
            else
            {
                hC.myNavMeshAgent.speed = movementSpeed / 5f; //Ability 2 code.

                // Only when no rotation is running (rotate_count is 0) and a previous turn left a
                // non-zero heading.
                if (hC.xDirection == 0f && rotate_newY != 0f && rotate_count == 0f) //Rotate to player direction if not set for some reason.
                {
                    Rotation(rotate_newY, 0f, 1f);
                }

                // Distance grows even while hovering near the player, so bombs keep dropping when
                // the helicopter barely moves.
                h1ab2_travelledDistance += movementSpeed * Time.deltaTime;
            }

            // The 3-unit threshold sits above the 2-unit chase threshold, which leaves a band
            // where the helicopter slows down without turning.
            if (rotate_count == 0f && hC.xDistance >= 3f) //Rotate every time you pass player. Each rotating should not longer than 1 second. rotate_frame constant so it won't matter.
            {
                if (hC.xDirection > 0f && rotate_newY != -90f)
                {
                    Rotation(rotate_newY, -90f, 1f);
                }

                if (hC.xDirection < 0f && rotate_newY != 90f)
                {
                    Rotation(rotate_newY, 90f, 1f);
                }
            }

            h1ab2_newX = hC.myTransform.position.x; //Set H. #1's new position frame by frame.
            // Added on top of the time-based distance from the close-range branch, so near the
            // player the distance counts twice as fast.
            h1ab2_travelledDistance += Mathf.Abs(h1ab2_newX - h1ab2_oldX); //Determine H. #1's travel distance for bomb dropping.
            h1ab2_oldX = h1ab2_newX; //New position will be old to start over for new frame.

            // Example: bombGap 2 and movementSpeed 5 drop a bomb every 10 units.
            if (h1ab2_travelledDistance >= bombGap * movementSpeed)
            {
                h1ab2();
            }

            propeller.transform.rotation = Quaternion.Euler(Random.Range(268, 272), Random.Range(0, 180), 0f);
        }
    }

    /// <summary>
    /// Turns over duration / 0.02 ticks; a duration of 1 gives 50 ticks. rotate_count stays 0 until
    /// the first tick, so Update may call this again before that tick runs.
    /// </summary>
    private void Rotation(float oldY, float newY, float duration)
    {
        rotate_count = 0f;
        rotate_frame = duration / 0.02f;
        rotate_oldY = oldY;
        rotate_newY = newY;

        InvokeRepeating("Rotation_Timer", 0f, 0.02f);
    }

    private void Rotation_Timer()
    {
        rotate_count++;
        float angle = Mathf.Lerp(rotate_oldY, rotate_newY, rotate_count / rotate_frame);
        hC.myTransform.rotation = Quaternion.Euler(0f, angle, 0f);
        // Speed falls toward zero as the turn goes on and is restored to full when it ends.
        hC.myNavMeshAgent.speed = Mathf.Lerp(movementSpeed, 0f, rotate_count / rotate_frame);

        if (rotate_count >= rotate_frame)
        {
            CancelInvoke("Rotation_Timer");

            rotate_count = 0f;
            rotate_frame = 0f;

            hC.myNavMeshAgent.speed = movementSpeed;
        }
    }

    private void h1ab1()
    {
        hC.channel[0]++;

        if (hC.channel[0] == 1f)
        {
            isActivated = false;
            oldHeight = hC.myTransform.position.y;
            newHeight = oldHeight + heightAdjust;
        }

        // Takes 25 steps from oldHeight to oldHeight + heightAdjust. The +50 offsets the -50
        // destination y used in Update.
        hC.myNavMeshAgent.baseOffset = Mathf.Lerp(oldHeight, newHeight, hC.channel[0] / 25f) + 50f;

        if (hC.channel[0] == 25f)
        {
            isActivated = true;
            h1ab2_oldX = hC.myTransform.position.x;
            CancelInvoke("h1ab1");
        }
    }

    private void h1ab2()
    {
        Vector3 dropPosition = transform.position;
        // Spawns one unit below the helicopter on the z = 0 plane.
        dropPosition.y -= 1;
        dropPosition.z = 0;
        h1ab2_travelledDistance = 0f;

        GameObject bomb = Instantiate(bombPrefab, dropPosition, Quaternion.Euler(-90f, 0f, 0f));
        // The fire effect is placed 3 units above the bomb and then parented to it, so it follows
        // the bomb and is destroyed with it.
        ParticleSystem fire = NewParticleSystem("fire01", bomb.transform.position + new Vector3(0f, 3f, 0f), Vector3.zero, 1f);
        bomb.transform.parent = hC.spawnHoder.transform;
        fire.transform.parent = bomb.transform;
        fire.transform.localScale = new Vector3(3f, 3f, 5f);

        Destroy(bomb, 5f);
    }
}
