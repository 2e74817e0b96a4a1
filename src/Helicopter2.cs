using UnityEngine;

public class Helicopter2 : EnemyData
{
    [Space]
    [Header("Individual Data")]
    public float bombReady;
    private float bombFrame = 0f;

    private bool missleActivated;

    private Vector3 bomb_angle1;
    private Vector3 bomb_angle2;

    private float sinCurve;

    private Transform misslePrefab;

    /// <summary>
    /// -1 or 1 after FixDirection; 0 until that runs, so the helicopter does not move during the
    /// first 0.03 s.
    /// </summary>
    private float direction;
    private float xMovement;
    private float yMovement;
    private float xMovementBackUp;
    private float yMovementBackUp;

    private void Start()
    {
        misslePrefab = transform.GetChild(1);
        // Delayed so hC.xDirection has been set before it is read.
        Invoke("FixDirection", 0.03f);

        InvokeRepeating("BombDropping", bombReady, 0.02f);
    }

    private void FixDirection()
    {
        direction = hC.xDirection;

        if (direction == 0)
        {
            direction = -1;
        }

        if (direction == 1) //To the left.
        {
            hC.myTransform.rotation = Quaternion.Euler(0f, 180f, 0f);
        }

        // Per second; Update scales it by each frame's deltaTime.
        xMovement = direction * movementSpeed;
    }

    private void Update()
    {
        hC.myTransform.position += new Vector3(xMovement, yMovement, 0f) * Time.deltaTime;

        //Destroy this enemy when removed by the camera in any cases.
        // Killed by dealing 100 damage once it is more than 30 units outside the camera's x range.
        if (transform.position.x <= hC.myCamera.minX - 30f || transform.position.x >= hC.myCamera.maxX + 30f)
        {
            GetComponent<EnemyData>().TakeDamage(null, 100);
        }
    }

    private void BombDropping()
    {
        bombFrame++;

        float its_upper_part = 75f; //This is gonna be the basis of bomb's frames settings.
        float its_total_frame = 300f; //Frame of CancelInvoke. Less important if loop off.
        float its_bomb_turning = its_upper_part * 0.5f; //Bomb starts to turn over its last 50%.
        // (int)(75 * 0.4) = 30, so the missile is released at frame 30, before the turn that
        // starts at frame 37.5 finishes at 75.
        int its_bomb_ready = (int)(its_upper_part * 0.4f);
        int its_loop_counts = 2; //Loop how many time for the rotation.
        float rotationSpeed = 150.0f; //How fast you want Bomb to rotate.
        
        //Rotation for helicopter.
        if (health > 0f)
        {
            // 2π / 150 per tick covers 2π in about 150 ticks (3 s), giving one full sine bob with
            // pitch between -45° and 45°.
            if (sinCurve <= Mathf.PI * its_loop_counts)
            {
                sinCurve += (Mathf.PI * its_loop_counts) / rotationSpeed;
                yMovement = Mathf.Sin(sinCurve) * -3f;

                if (direction == -1)
                {
                    transform.rotation = Vector3toQuaternion(new Vector3(Mathf.Sin(sinCurve) * -45f, 0f, 0f));
                }
                else
                {
                    transform.rotation = Vector3toQuaternion(new Vector3(Mathf.Sin(sinCurve) * -45f, 180f, 0f));
                }
            }
            else
            {
                yMovement = 0;
            }
        }

        //Bombing Code. Can be replacd by other attack.
        if (misslePrefab != null)
        {
            // Frame 1 detaches the missile and sets its starting tilt to 20° about z.
            if (bombFrame == 1) //Use this part to set Bomb's start position right before you see it.
            {
                if (direction == -1)
                {
                    bomb_angle1 = new Vector3(0f, 0f, 20f);
                    bomb_angle2 = new Vector3(0f, 0f, 0f);
                }
                else if (direction == 1)
                {
                    bomb_angle1 = new Vector3(0f, 180f, 20f);
                    bomb_angle2 = new Vector3(0f, 180f, 0f);
                }

                PlayAudio("shoot2", 1f, 1f);
                misslePrefab.parent = GameObject.Find("Spawned Objects").transform; //Move Bomb out of Helicopter.
                misslePrefab.rotation = Vector3toQuaternion(bomb_angle1);
            }

            if (bombFrame <= its_upper_part)
            {
                // The drop per tick shrinks linearly from 60 * deltaTime to 0 over 75 frames.
                float moveDown = Mathf.Lerp(60f, 0f, bombFrame / its_upper_part) * Time.deltaTime;
                misslePrefab.position -= new Vector3(0f, moveDown, 0f);

                if (bombFrame >= its_bomb_turning && bombFrame <= its_upper_part)
                {
                    Vector3 angle = Vector3.Lerp(bomb_angle1, bomb_angle2, (bombFrame - its_bomb_turning) / (its_upper_part - its_bomb_turning));
                    misslePrefab.rotation = Vector3toQuaternion(angle);
                }
            }

            if (bombFrame == its_bomb_ready) //Bomb is ready to shoot.
            {
                // Gravity is off, so after release the missile moves only through EnemyWeapon,
                // with its speed sign flipped to match direction.
                Rigidbody rb = misslePrefab.gameObject.AddComponent<Rigidbody>();
                EnemyWeapon script = misslePrefab.gameObject.GetComponent<EnemyWeapon>();
                rb.useGravity = false;
                script.movementSpeed *= direction;
                script.enabled = true;

                Destroy(misslePrefab.gameObject, 3.0f);
            }
        }

        // With a 0.02 s repeat, 300 frames equals 6 s.
        if (bombFrame == its_total_frame)
        {
            CancelInvoke("BombDropping");
        }
    }
}
