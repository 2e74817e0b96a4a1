/*
 * Controls the player ship: movement clamped to the camera and a vertical band, two fire buttons
 * with cooldowns and a recharging bomb supply, freezing in an ice cube, and a death and respawn
 * sequence. Update runs attack, movement and cooldowns only while alive and unfrozen; otherwise it
 * lets directional input shorten the freeze or waits for R to continue. Death is a chain of
 * InvokeRepeating timers that share isDead, isProtected, shieldPower and frame counters. A 0.1 s
 * timeline handles explosion, respawn and shield, while a 0.02 s effect cracks and shakes the
 * screen. Once all lives are gone, a ten-second countdown ends in the Lose scene or a fresh
 * respawn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerMovement : UnitTag
{
    [Header("States")]
    public float movementSpeed = 5.0f;
    public float attackSpeed_z = 0.25f;
    public float attackSpeed_x = 0.25f;
    /// <summary>
    /// Bombs dropped with the second fire button; Start copies this into maxBoom, so the inspector
    /// value is also the cap.
    /// </summary>
    public int remainingBoom = 2;
    /// <summary>
    /// Seconds to regain one bomb.
    /// </summary>
    public float boomRecover = 2.0f;
    /// <summary>
    /// Vertical band for the ship; the horizontal limits come from myCamera.
    /// </summary>
    public float minY = -40;
    public float maxY = 33;

    private GameObject missle;
    private GameObject bulletZ;
    private GameObject bulletX;
    private GameObject bulletX2;
    private GameObject bulletX3;

    private Transform shootFront;
    private Transform shootUpward;
    private Transform shootDown;

    private float attackTimer_z;
    private float attackTimer_x;

    private int maxBoom;
    private float boomRecoverTimer;

    private Transform bulletHolder;

    [Header("Movement Boundary")]
    public CameraMovement myCamera;

    private Rigidbody myRigidbody;
    private Transform myTransform;

    private ParticleSystem myParticleSystem;

    public Image cracking_red;
    public Transform[] cracking_glass;
    /// <summary>
    /// Counts 0.02 s cracking frames and is reset to 0 when the effect ends.
    /// </summary>
    private float crackingFrame;
    private Vector3 crackingCamera;

    [HideInInspector]
    public bool isDead;

    /// <summary>
    /// Set one tick after dying and kept through respawn, so the ship ignores hits and further
    /// deaths until the shield period ends.
    /// </summary>
    private bool isProtected;

    private Vector3 death_position;
    private int death_frameCount;

    private GameObject death_model;
    private GameObject death_shield;
    private Material shield_material;

    [HideInInspector]
    public float shieldPower;

    [Header("Fronzen")]
    public GameObject iceCubePrefab;
    public bool isFrozen;
    public float frozenDuration;
    private float frozenTimer;

    private int freezingEffect_frame;
    private int freezingEffect_count;
    private Transform spawnedIceCube;

    [Header("Life Limitation")]
    public Image[] lifeIcon;
    public Text continueText;
    /// <summary>
    /// Starts at 2 alongside three life icons; -1 means no lives are left.
    /// </summary>
    private int currentLife;
    private float continue_frame;
    /// <summary>
    /// True only while the continue countdown runs, so R is acted on once per game over.
    /// </summary>
    private bool continueAble;
    private int respawnFrame;

    void Start ()
    {
        currentLife = 2;
        maxBoom = remainingBoom;
        myTransform = GetComponent<Transform>();
        myRigidbody = GetComponent<Rigidbody>();
        myParticleSystem = GetComponentInChildren<ParticleSystem>();

        // Child 0 must be the ship model and child 1 the shield; SetUpWeapons uses child 2.
        death_model = myTransform.GetChild(0).gameObject;
        death_shield = myTransform.GetChild(1).gameObject;
        shield_material = death_shield.GetComponent<Renderer>().material;

        SetUpWeapons();
        SetUpGlassPieces();
    }

    void Update ()
    {
        if (!isDead && !isFrozen)
        {
            Attack();
            Movement();
            Cooling();
        }
        else
        {
            if(isFrozen)
            {
                if (Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0)
                {
                    // Each frame with a direction held cuts 0.1 s from the freeze on top of the
                    // timer's own ticks, so mashing breaks free sooner.
                    frozenTimer -= 0.1f;
                }
            }
            else
            {
                if (continueAble && Input.GetKey(KeyCode.R))
                {
                    // Cleared at once so holding R does not start the respawn more than once.
                    continueAble = false;

                    InvokeRepeating("PlayerDeath_Continue_Respawn", 0f, 0.02f);
                }
            }
        }
	}

    void SetUpWeapons()
    {
        // Child 2 holds the shoot points: 0 front, 1 upward, 2 down.
        Transform shootPoints = myTransform.GetChild(2).transform;

        shootFront = shootPoints.GetChild(0).transform;
        shootUpward = shootPoints.GetChild(1).transform;
        shootDown = shootPoints.GetChild(2).transform;

        bulletZ = Resources.Load("Weapons/wp_player0") as GameObject;
        bulletX = Resources.Load("Weapons/wp_player1") as GameObject;
        bulletX2 = Resources.Load("Weapons/wp_player2") as GameObject;
        bulletX3 = Resources.Load("Weapons/wp_player3") as GameObject;

        bulletHolder = GameObject.Find("Spawned Objects").transform;
    }

    void SetUpGlassPieces()
    {
        // Every child of the scene object "cracking glass" becomes a crack overlay;
        // PlayerDeath_Cracking uses the first five.
        Transform tempArray = GameObject.Find("cracking glass").transform;
        int childCount = tempArray.childCount;

        cracking_glass = new Transform[childCount];

        for (int i=0; i<childCount; i++)
        {
            cracking_glass[i] = tempArray.GetChild(i);
        }
    }
    
    void Movement()
    {
        var main = myParticleSystem.main;

        // Raw axes are -1, 0 or 1, so speed does not ramp.
        float x = Input.GetAxisRaw("Horizontal");
        float y = Input.GetAxisRaw("Vertical");

        if (x != 0)
        {
            x *= (movementSpeed * Time.deltaTime);
        }

        if (y != 0)
        {
            y *= (movementSpeed * Time.deltaTime);
        }

        // Thrust particles grow only when moving right: speed 5 and a 0.016 s frame give x 0.08
        // and size 0.8, while moving left or standing still gives 0.
        main.startSizeMultiplier = Mathf.Clamp(x * 10, 0.0f, 1.0f);

        Vector3 targetPosition = myTransform.position + new Vector3(x, y, 0.0f);

        // Horizontal limits follow the camera's current range.
        targetPosition.x = Mathf.Clamp(targetPosition.x, myCamera.minX, myCamera.maxX);
        targetPosition.y = Mathf.Clamp(targetPosition.y, minY, maxY);

        myRigidbody.MovePosition(targetPosition);
        // Velocity is cleared so collisions cannot leave the ship drifting.
        myRigidbody.velocity = Vector3.zero;
    }

    void Attack()
    {
        bool isMissleFire = Input.GetButton("Fire2");
        bool isBulletFire = Input.GetButton("Fire1");

        // The cooldown is reset before spawning, giving one shot per attackSpeed_z seconds while
        // Fire1 is held.
        if (isBulletFire && attackTimer_z <= 0.0f)
        {
            attackTimer_z = attackSpeed_z;
            missle = Instantiate(bulletZ, shootFront.position, Quaternion.Euler(0, 0, 0));
            missle.transform.parent = bulletHolder;

            PlayAudio("shoot2", 0.75f, UnityEngine.Random.Range(0.8f, 1.2f));
        }

        if (isMissleFire && attackTimer_x <= 0.0f)
        {
            // Within 1 unit of the top limit the second weapon switches to the wp_player2 prefab,
            // launched straight up at 30.
            if (myTransform.position.y >= (maxY - 1))
            {
                PlayAudio("shoot2", 0.75f, UnityEngine.Random.Range(0.8f, 1.2f));
                missle = Instantiate(bulletX2, shootUpward.position, Quaternion.Euler(0, 0, 0));
                missle.GetComponent<Rigidbody>().velocity = new Vector3(0f, 30, 0f);
            }
            else
            {
                PlayAudio("shoot2", 0.75f, UnityEngine.Random.Range(0.8f, 1.2f));
                missle = Instantiate(bulletX, shootUpward.position, Quaternion.Euler(0, 0, 0));
            }

            attackTimer_x = attackSpeed_x;
            missle.transform.parent = bulletHolder;

            // Each Fire2 shot also drops a bomb downward at 5 while any remain.
            if (remainingBoom > 0)
            {
                remainingBoom--;

                missle = Instantiate(bulletX3, shootDown.position, Quaternion.Euler(0, 0, 0));
                missle.GetComponent<Rigidbody>().velocity = new Vector3(0f, -5f, 0f);
                missle.transform.parent = bulletHolder;
            }
        }
    }

    void Cooling()
    {
        if (attackTimer_z > 0.0f) { attackTimer_z -= Time.deltaTime; }
        if (attackTimer_x > 0.0f) { attackTimer_x -= Time.deltaTime; }

        // One bomb returns every boomRecover seconds while below the cap: with 2 bombs and 2 s,
        // emptying both refills one after about 2 s and the other about 2 s later.
        if (remainingBoom < maxBoom)
        {
            if (boomRecoverTimer < boomRecover)
            {
                boomRecoverTimer += Time.deltaTime;
            }
            else
            {
                remainingBoom++;
                boomRecoverTimer = 0.0f;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Any object with EnemyData except sea floor kills the player, and that enemy also takes 1
        // damage.
        if (!isProtected && !isDead)
        {
            EnemyData enemyData = other.GetComponent<EnemyData>();

            if (enemyData != null && enemyData.ut_typeA != SpecifiedTypeA.seaFloor)
            {
                PlayerDeath();
                enemyData.TakeDamage(this.gameObject, 1);
            }
        }
    }

    public void Freezing()
    {
        isFrozen = true;
        // The collider is off while frozen, so nothing can hit the player inside the ice.
        GetComponent<CapsuleCollider>().enabled = false;

        // The ice cube's children are revealed one per 0.02 s by Freezing_Effect.
        spawnedIceCube = Instantiate(iceCubePrefab, myTransform.position, Quaternion.Euler(0f, 0f, 90f), bulletHolder).transform;

        freezingEffect_frame = 0;
        freezingEffect_count = spawnedIceCube.childCount;

        InvokeRepeating("Freezing_Effect", 0f, 0.02f);

        var main = myParticleSystem.main;
        main.startSizeMultiplier = 0.0f;

        // frozenDuration counts down in 0.1 s ticks, so it is in seconds when no input is held.
        frozenTimer = frozenDuration;
        InvokeRepeating("Freezing_Timer", 0f, 0.1f);

        PlayAudio("freezing1", 1f, 1f);
    }

    public void Freezing_Timer()
    {
        frozenTimer -= 0.1f;

        if(frozenTimer <= 0f)
        {
            isFrozen = false;
            CancelInvoke("Freezing_Timer");

            GetComponent<CapsuleCollider>().enabled = true;

            for (int i=0; i<freezingEffect_count; i++)
            {
                Transform cube = spawnedIceCube.GetChild(i);

                Rigidbody childCubeRigidbody = cube.gameObject.AddComponent<Rigidbody>();
                // Each cube flies outward at speed 10 at evenly spaced angles. Because 360 / count
                // is integer division, 6 cubes step 60 degrees and 7 cubes step 51. With 6 cubes,
                // cube 1 moves toward about (8.66, 5, 0).
                childCubeRigidbody.velocity = PolarPosition(10f, i * (360 / freezingEffect_count));
                childCubeRigidbody.angularVelocity = UnityEngine.Random.insideUnitSphere;
            }

            // The emptied ice cube is removed 3 s after shattering.
            Destroy(spawnedIceCube.gameObject, 3.0f);
        }
    }

    public void Freezing_Effect()
    {
        freezingEffect_frame++;

        // Stops once the counter reaches the child count, so the highest child index used is count
        // - 1.
        if(freezingEffect_frame == freezingEffect_count)
        {
            CancelInvoke("Freezing_Effect");
        }
        else
        {
            Transform cube = spawnedIceCube.GetChild(freezingEffect_frame);
            Renderer childRenderer = cube.GetComponent<Renderer>();

            childRenderer.enabled = true;
        }
    }

    public void PlayerDeath()
    {
        // The guard blocks a second death during the sequence or while protected.
        if(!isDead && !isProtected)
        {
            isDead = true;
            death_frameCount = 0;

            PlayerDeath_LifeReduce();
            death_position = myTransform.position;

            PlayAudio("crash0", 1f, 1f);
            PlayAudio("explosion4", 0.75f, 1f);

            // Starts the 0.1 s death timeline and the 0.02 s crack and shake effect.
            InvokeRepeating("PlayerDeath_Timer", 0f, 0.1f);
            InvokeRepeating("PlayerDeath_Cracking", 0f, 0.02f);
        }
    }

    void PlayerDeath_Timer()
    {
        death_frameCount++;

        // Tick 1: the ship becomes invulnerable and tumbles freely under gravity with its thrust
        // hidden.
        if(death_frameCount == 1)
        {
            isProtected = true;

            myRigidbody.constraints = RigidbodyConstraints.None;
            myRigidbody.angularVelocity = new Vector3(1f, 1f, 1f) * 45f;
            myRigidbody.useGravity = true;

            var main = myParticleSystem.main;
            main.startSizeMultiplier = 0f;
        }

        if(death_frameCount <= 5)
        {
            // Ticks 1 to 5 scatter five fire bursts; int Random.Range(-2, 2) gives offsets -2 to 1
            // on each axis.
            Vector3 pos = death_position + new Vector3(UnityEngine.Random.Range(-2, 2), UnityEngine.Random.Range(-2, 2), UnityEngine.Random.Range(-2, 2));

            var tempParticle = NewParticleSystem("fire01", pos, new Vector3(10f, 10f, 10f), 1f);

            var particleMain = tempParticle.main;
            particleMain.gravityModifier = -0.001f;
        }

        // Tick 30, about 3 s: hide the wreck, stop it and lock z and rotation again; with no lives
        // left the continue prompt takes over and cancels this timeline here.
        if(death_frameCount == 30)
        {
            death_model.SetActive(false);
            myRigidbody.useGravity = false;

            myRigidbody.velocity = Vector3.zero;
            myRigidbody.angularVelocity = Vector3.zero;
            myRigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;

            if (currentLife == -1)
            {
                PlayerDeath_Continue();
            }
        }

        if (death_frameCount == 35)
        {
            // Tick 35: respawn 2 units inside the camera's left limit at its current height,
            // pushed right at 15 with the shield shown.
            Vector3 respawnLoc = new Vector3((myCamera.minX + 2f), myCamera.currentY, 0f);

            death_model.SetActive(true);
            death_shield.SetActive(true);
            transform.position = respawnLoc;
            transform.rotation = Quaternion.Euler(0, 0, 0);
            myRigidbody.velocity = new Vector3(15f, 0f, 0f);

            InvokeRepeating("PlayerDeath_Shield", 0f, 0.02f);

            for(int i=0; i<cracking_glass.Length; i++)
            {
                cracking_glass[i].GetComponent<Image>().enabled = false;
            }
        }

        // Tick 40: control returns after about half a second of drift, with 5 s of shield.
        if (death_frameCount == 40)
        {
            shieldPower = 5f;
            isDead = false;
            myRigidbody.velocity = Vector3.zero;
        }

        // Tick 90: 5 s after control returned, the shield and invulnerability end and both timers
        // stop.
        if (death_frameCount == 90)
        {
            shieldPower = 0f;
            isProtected = false;
            death_shield.SetActive(false);
            CancelInvoke("PlayerDeath_Timer");
            CancelInvoke("PlayerDeath_Shield");
        }
    }

    void PlayerDeath_Shield()
    {
        // At 0.02 s per tick this drains 1 per second and scrolls the shield texture.
        shieldPower -= 0.02f;
        shield_material.mainTextureOffset += new Vector2(0.01f, 0.02f);
    }

    void PlayerDeath_Cracking()
    {
        crackingFrame++;

        // First frame: remember the camera spot and stop it following so it can be shaken.
        if(crackingFrame == 1f)
        {
            crackingCamera = myCamera.transform.position;
            myCamera.isFollowingThePlayer = false;
        }

        if(crackingFrame >= 1f)
        {
            if(crackingFrame <= 20f)
            {
                Vector3 tempVec = crackingCamera;
                // Shake range shrinks from ±19 at frame 1 to 0 at frame 20, while the red overlay
                // fades from alpha 0.5 to 0 (0.25 at frame 10).
                float shaking = 20f - crackingFrame;

                tempVec.x += UnityEngine.Random.Range(-shaking, shaking);
                tempVec.y += UnityEngine.Random.Range(-shaking, shaking);
                myCamera.transform.position = tempVec;

                cracking_red.color = new Color(1f, 0f, 0f, Mathf.Lerp(0.5f, 0f, crackingFrame / 20f));
            }

            if (crackingFrame == 20f)
            {
                myCamera.isFollowingThePlayer = true;
            }
        }

        // At frames that are multiples of 6, crack piece i appears at scale 2 + 4i with a random
        // tilt, so frame 12 shows piece 2 at scale 10; cracking_glass needs at least five entries.
        for (int i=0; i<5; i++)
        {
            if(crackingFrame == i * 6)
            {
                Image tempImage = cracking_glass[i].GetComponent<Image>();

                tempImage.enabled = true;
                tempImage.rectTransform.localScale = (2 + i * 4) * Vector3.one;
                tempImage.rectTransform.rotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 180));
            }
        }

        // After 50 frames, 1 s, the counter resets so the next death starts again at frame 1.
        if (crackingFrame == 50f)
        {
            crackingFrame = 0f;
            CancelInvoke("PlayerDeath_Cracking");
        }
    }

    void PlayerDeath_LifeReduce()
    {
        // Deaths take lives from 2 to 1 to 0 to -1, hiding icon 2, then icon 1, then all three;
        // the third death leads to the continue prompt.
        currentLife--;

        if(currentLife == 1)
        {
            lifeIcon[2].enabled = false;
        }

        if (currentLife == 0)
        {
            lifeIcon[1].enabled = false;
        }

        if (currentLife == -1)
        {
            lifeIcon[2].enabled = false;
            lifeIcon[1].enabled = false;
            lifeIcon[0].enabled = false;
        }
    }

    void PlayerDeath_Continue()
    {
        continue_frame = 0f;
        continueAble = true;
        CancelInvoke("PlayerDeath_Timer");

        // The countdown text starts at 10 and updates every second.
        continueText.text = "Press 'R' to continue (10)";

        InvokeRepeating("PlayerDeath_Continue_Timer", 0f, 0.1f);
    }

    void PlayerDeath_Continue_Timer()
    {
        continue_frame++;

        for (int i = 0; i < 11; i++)
        {
            // Ticks are 0.1 s, so every 10 ticks drops the number by one; at tick 100, 10 s, it
            // reaches 0 and loads the Lose scene.
            if (continue_frame == (i * 10))
            {
                int temp = 10 - i;
                continueText.text = "Press 'R' to continue (" + temp + ")";

                if (temp == 0)
                {
                    SceneManager.LoadScene("Lose");
                }
            }
        }
    }

    /// <summary>
    /// Runs every 0.02 s after R is pressed; isProtected is still true from the death, so the
    /// player cannot be hit throughout.
    /// </summary>
    void PlayerDeath_Continue_Respawn()
    {
        respawnFrame++;

        switch (respawnFrame)
        {
            // Frame 1: restore lives and icons, stop the countdown and clear the cracks.
            case 1:
                currentLife = 2;

                continueText.text = string.Empty;

                lifeIcon[0].enabled = true;
                lifeIcon[1].enabled = true;
                lifeIcon[2].enabled = true;

                CancelInvoke("PlayerDeath_Continue_Timer");

                for (int i = 0; i < cracking_glass.Length; i++)
                {
                    cracking_glass[i].GetComponent<Image>().enabled = false;
                }

                break;

            // Frame 2: the same respawn as death tick 35.
            case 2:
                Vector3 respawnLoc = new Vector3((myCamera.minX + 2f), myCamera.currentY, 0f);

                death_model.SetActive(true);
                death_shield.SetActive(true);
                transform.position = respawnLoc;
                transform.rotation = Quaternion.Euler(0, 0, 0);
                myRigidbody.velocity = new Vector3(15f, 0f, 0f);

                InvokeRepeating("PlayerDeath_Shield", 0f, 0.02f);

                break;

            // Frame 30, about 0.6 s: control returns with 5 s of shield.
            case 30:
                shieldPower = 5f;
                isDead = false;
                myRigidbody.velocity = Vector3.zero;

                break;

            // Frame 280, 5 s later: protection ends and the counter resets for the next continue.
            case 280:
                respawnFrame = 0;
                shieldPower = 0f;
                isProtected = false;
                death_shield.SetActive(false);
                CancelInvoke("PlayerDeath_Shield");
                CancelInvoke("PlayerDeath_Continue_Respawn");

                break;
        }
    }
}
