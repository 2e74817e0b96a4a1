/*
 * Drives an enemy submarine that patrols between the camera's minX and maxX and reverses with a
 * one-second animated turn at each edge. It fires upward when hC.yDirection is 1 and the target is
 * within 3 units horizontally. Update applies xMovement and yMovement, checks for a turn, then
 * tests the shot. isTurning acts as a lock: it starts true, is cleared 2 s after Start and 1 s
 * after each turn ends, and blocks new turns meanwhile. A turn picks three Euler angles from the
 * heading and hC.yDirection, and Turning eases speed to zero and back reversed while rotating
 * through the middle angle.
 */
using UnityEngine;

public class Submarine2 : EnemyData
{
    [Header("Individual Data")]
    [Space]
    public float cooldown_missle;
    GameObject misslePrefab;

    bool isTurning = true;
    /// <summary>
    /// Starts as "left" to match the leftward xMovement set in Start.
    /// </summary>
    string turnXDirection = "left";
    string turnYDirection;
    Vector3 angle1;
    Vector3 angle2;
    Vector3 angle3;
    Vector3 turningVector;
    float turningFrame_now;
    float turningFrame_middle;
    float turningFrame_length;
    float xMovement;
    float yMovement;
    float xMovementBackUp;

    void Start()
    {
        hC.cd = new float[1];
        hC.channel = new float[1];
        xMovement = -movementSpeed * Time.deltaTime;
        Invoke("CooldownFirstTurn", 2f);

        misslePrefab = Resources.Load("Weapons/" + "wp_submarine2") as GameObject;
    }

    void Update()
    {
        Vector3 movement = new Vector3(xMovement, yMovement, 0);
        hC.myRigidbody.MovePosition(movement + hC.myTransform.position);

        CheckTurnPoint();

        if (hC.cd[0] <= 0 && hC.xDistance <= 3f && hC.yDirection == 1)
        {
            s2ab1();
        }
    }

    void CooldownFirstTurn()
    {
        isTurning = false;
    }
    void CheckTurnPoint()
    {
        if (!isTurning)
        {
            // The left edge uses a 3-unit margin and the right a 1-unit one; a turn fires only if
            // the heading still points at that edge, so it cannot retrigger while moving away.
            if (transform.position.x - 3 < hC.myCamera.minX || transform.position.x + 1 > hC.myCamera.maxX)
            {
                if (transform.position.x - 3 < hC.myCamera.minX)
                {
                    if (turnXDirection == "left")
                    {
                        turnXDirection = "right";
                        Turn(1f);
                    }
                }
                else if (transform.position.x + 1> hC.myCamera.maxX)
                {
                    if (turnXDirection == "right")
                    {
                        turnXDirection = "left";
                        Turn(1f);
                    }
                }
            }
        }
    }

    void Turn(float duration)
    {
        isTurning = true;

        if (hC.yDirection == 0)
        {
            turnYDirection = "none";
        }
        else if (hC.yDirection == 1)
        {
            turnYDirection = "up";
        }
        else if (hC.yDirection == -1)
        {
            turnYDirection = "down";
        }

        if (turnXDirection == "right")
        {
            if (turnYDirection == "up")
            {
                angle1 = new Vector3(0, 0, 0);
                angle2 = new Vector3(45, 90, 0);
                angle3 = new Vector3(0, 180, 0);
            }
            else if (turnYDirection == "down")
            {
                angle1 = new Vector3(0, 0, 0);
                angle2 = new Vector3(-45, -90, 0);
                angle3 = new Vector3(0, -180, 0);
            }
            else if (turnYDirection == "none")
            {
                angle1 = new Vector3(0, 0, 0);
                angle2 = new Vector3(0, -90, 0);
                angle3 = new Vector3(0, -180, 0);
            }
        }
        if (turnXDirection == "left")
        {
            if (turnYDirection == "up")
            {
                angle1 = new Vector3(0, 180, 0);
                angle2 = new Vector3(45, 90, 0);
                angle3 = new Vector3(0, 0, 0);
            }
            else if (turnYDirection == "down")
            {
                angle1 = new Vector3(0, -180, 0);
                angle2 = new Vector3(-45, -90, 0);
                angle3 = new Vector3(0, 0, 0);
            }
            else if (turnYDirection == "none")
            {
                angle1 = new Vector3(0, -180, 0);
                angle2 = new Vector3(0, -90, 0);
                angle3 = new Vector3(0, 0, 0);
            }
        }

        // The current speed is stored so Turning can lerp from it to zero and then to its
        // negation.
        xMovementBackUp = xMovement;

        turningFrame_now = 0;
        // A duration of 1 gives 50 ticks of 0.02 s, with the midpoint at tick 25.
        turningFrame_length = duration / 0.02f;
        turningFrame_middle = turningFrame_length / 2f;

        InvokeRepeating("Turning", 0f, 0.02f);
    }

    void Turning()
    {
        turningFrame_now++;

        // Vertical drift is set only on tick 1 and scaled by 1/length: ±3 × 1/50 = ±0.06 per
        // Update, held until the final tick zeroes it.
        if (turningFrame_now == 1 && turnYDirection != "none")
        {
            if (turnYDirection == "up")
            {
                yMovement = 3;
            }
            else if (turnYDirection == "down")
            {
                yMovement = -3;
            }
            yMovement *= (turningFrame_now / turningFrame_length);
        }

        // The first half lerps speed to zero and angles 1→2; the second half lerps from zero to
        // the reversed speed and angles 2→3, e.g. tick 40 of 50 uses (40-25)/25 = 0.6.
        if (turningFrame_now < turningFrame_middle)
        {
            xMovement = Mathf.Lerp(xMovementBackUp, 0, turningFrame_now / turningFrame_middle);
            turningVector = Vector3.Lerp(angle1, angle2, turningFrame_now / turningFrame_middle);
        }
        else if (turningFrame_now >= turningFrame_middle)
        {
            xMovement = Mathf.Lerp(0, -xMovementBackUp, (turningFrame_now - turningFrame_middle) / turningFrame_middle);
            turningVector = Vector3.Lerp(angle2, angle3, (turningFrame_now - turningFrame_middle) / turningFrame_middle);
        }

        // On the final tick rotation snaps to angle3, and turns unlock one second later.
        if(turningFrame_now == turningFrame_length)
        {
            yMovement = 0;
            CancelInvoke("Turning");
            Invoke("CooldownFirstTurn", 1);
            transform.rotation = Vector3toQuaternion(angle3);
        }
        else
        {
            transform.rotation = Vector3toQuaternion(turningVector);
        }
    }

    void s2ab1()
    {
        hC.cd[0] = cooldown_missle;
        PlayAudio("shoot2", 1f, 1f);
        // The missile spawns 1 unit above the hull, under hC.spawnHoder, and is destroyed after 5
        // s.
        Vector3 temp = transform.position + new Vector3(0f, 1f, 0);
        GameObject missle = Instantiate(misslePrefab, temp, Quaternion.Euler(0, 0, 0));
        missle.transform.parent = hC.spawnHoder.transform;
        Destroy(missle, 5f);
    }
}
