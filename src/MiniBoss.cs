/*
 * Runs a boss enemy from its entry to its death on timed callbacks repeated every 0.02 seconds.
 * Start sizes hC's two cooldown and channel slots, wires the bomb holders, turrets and lg, lgb,
 * lgl transforms, and starts Move, which slides the boss in and shakes the camera before setting
 * readyToFight. Update then picks attacks: a bomb run through b1ab1 when hC.xDistance is 20 or
 * less, a missile volley through b1ab2 at 20 to 50, and LaserGun every frame once ready. The two
 * rotation routines share isRotating and rotatingFrame, so only one of them runs at a time. At
 * zero health DeathAnimation takes over, shakes and pans the camera, and destroys the object.
 */
using UnityEngine;

public class MiniBoss : EnemyData {
    [Space]
    [Header("Individual Data")]
    public float MoveForwardDistance;
    /// <summary>
    /// Stays false until Move finishes the entry shake; until then neither the laser nor the
    /// missile volley can start, though the bomb run can.
    /// </summary>
    bool readyToFight;
    [Header("DroppingBomb")]
    public Transform[] bombHolders;
    public float cooldown_bombDrop;
    [Header("LaserGun")]
    Transform lg, lgb, lgl;
    LineRenderer lgl_line;
    ParticleSystem lgl_part;
    /// <summary>
    /// isRotating stops LaserGun from choosing a new goal while LaserGun_Rotate or
    /// LaserGunBarrel_Rotate runs; rotatingFrame is their shared tick counter, and each resets it
    /// to 0 when it ends.
    /// </summary>
    bool isRotating;
    float rotatingFrame;
    /// <summary>
    /// Each pair holds the start (1) and goal (2) of a turn; a finished turn copies the goal into
    /// the start, so the next Lerp begins where the last one stopped.
    /// </summary>
    Quaternion lg_rotation1, lg_rotation2;
    Quaternion lgb_rotation1, lgb_rotation2;
    Ray laser;
    RaycastHit laserHit;
    Light laserLight;
    /// <summary>
    /// Captured once, on the tick the beam appears, and kept for the rest of that shot.
    /// </summary>
    Vector3 laserStart, laserDirection;
    [Header("Turret")]
    public Transform[] shipTurrets;
    public float cooldown_turretMissle;
    float cameraShakingFrame;
    /// <summary>
    /// Base position for a camera shake; every shake tick offsets from it, so the noise does not
    /// build up.
    /// </summary>
    Vector3 cameraDefaultPos;
    CameraMovement cameraScript;

    GameObject misslePrefab, bombPrefab;
    bool isDead;
    int explodedTimes;
    float death_frame;
    /// <summary>
    /// Filled on the first death tick with one entry per explosion holder; the flags make random
    /// explosions use every position before any position repeats.
    /// </summary>
    Vector3[] death_pos;
    bool[] death_isPosUsed;
    Light death_Light;

    AudioSource myAudio;

    void Start () {
        // Index 0 of cd and channel serves the bomb run (b1ab1), and index 1 serves the missile
        // volley (b1ab2).
        hC.cd = new float[2];
        hC.channel = new float[2];
        cooldown_bombDrop += 4;
        cooldown_turretMissle += 5;
        cameraScript = GameObject.Find("Main Camera").GetComponent<CameraMovement>();
        // Move starts after 2 seconds and repeats until it cancels itself; WeaponSetUp runs in
        // this same Start, before the first Move.
        InvokeRepeating("Move", 2.0f, 0.02f);
        WeaponSetUp();
    }
	/// <summary>
	/// The death check comes first and ends the attacks under way, so a boss at zero health never
	/// attacks again.
	/// </summary>
	void Update () {
        if (health <= 0 && !isDead)
        {
            isDead = true;
            CancelInvoke("b1ab1");
            CancelInvoke("b1ab2");
            CancelInvoke("LaserGunBarrel_Rotate");
            lgl_line.enabled = false;
            InvokeRepeating("DeathAnimation", 0.0f, 0.02f);
        }
        
        if (!isDead) {
            if (readyToFight) {
                LaserGun();

                // cd[1] is set at once, so later frames inside the 20 to 50 window cannot start a
                // second volley.
                if (hC.cd[1] <= 0 && hC.xDistance <= 50 && hC.xDistance >= 20) {
                    hC.cd[1] = cooldown_turretMissle;
                    InvokeRepeating("b1ab2", 0.0f, 0.6f);
                }
            }

            // The bomb run does not wait for readyToFight; its cooldown is set inside b1ab1 on the
            // run's first tick.
            if (hC.cd[0] <= 0 && hC.xDistance <= 20) {
                InvokeRepeating("b1ab1", 0.0f, 0.02f);
            }
        }
    }
    void WeaponSetUp()
    {
        bombPrefab = Resources.Load("Weapons/wp_miniboss bomb") as GameObject;
        misslePrefab = Resources.Load("Weapons/wp_miniboss missle") as GameObject;

        // xDrop is spaced by 2 starting at -3: with four holders the values are -3, -1, 1 and 3.
        for (int i = 0; i < bombHolders.Length; i++)
        {
            bombHolders[i].gameObject.AddComponent<MiniBoss_BombHolder>().prefab = bombPrefab;
            bombHolders[i].GetComponent<MiniBoss_BombHolder>().xDrop = -3 + i * 2;
        }

        laser = new Ray();
        // The laser parts are found by child index: the first child of the first child is lg, its
        // first child is lgb, and lgb's first child is lgl, which carries the Light, LineRenderer
        // and ParticleSystem read below; the hierarchy must keep this order.
        lg = transform.GetChild(0).GetChild(0);
        lgb = lg.GetChild(0);
        lgl = lgb.GetChild(0);

        laserLight = lgl.GetComponent<Light>();
        lgl_line = lgl.GetComponent<LineRenderer>();
        lgl_part = lgl.GetComponent<ParticleSystem>();

        lgb.GetChild(0).gameObject.SetActive(true);

        lg_rotation1 = Quaternion.Euler(270, 0, 90);
        lg_rotation2 = Quaternion.Euler(270, 0, 90);
        lgb_rotation1 = Quaternion.Euler(0, 90, 0);
        lgb_rotation2 = Quaternion.Euler(0, 90, 0);
        myAudio = GetComponent<AudioSource>();

        for (int i = 0; i < shipTurrets.Length; i++)
        {
            // Prefab, spawn parent and target are assigned here, before the new component's Start
            // runs.
            MiniBoss_Turret script = shipTurrets[i].gameObject.AddComponent<MiniBoss_Turret>();
            script.prefab = misslePrefab;
            script.spawnHolder = hC.spawnHoder;
            script.targetTransform = hC.target;
        }
    }

    void Move() {
        // Distance and position change by the same step, movementSpeed * 0.02 per tick, so the
        // boss travels in +x by about the initial MoveForwardDistance.
        MoveForwardDistance -= movementSpeed * 0.02f;

        if (MoveForwardDistance <= 0)
        {
            cameraShakingFrame++;
            // Tick 1 of the shake turns off the camera script's own shaking and stores the
            // position the shake is built around.
            if (cameraShakingFrame == 1)
            {
                cameraScript.cameraShaking = 0;
                cameraDefaultPos = cameraScript.transform.position;
            }
            if (cameraShakingFrame == 25)
            {
                readyToFight = true;
                CancelInvoke("Move");
            }
            else
            {
                Vector3 cameraPos = cameraDefaultPos;
                // Noise falls linearly from 4 toward 0; at tick 1 it is 4 * 24/25 = 3.84 units
                // each way on x and y, and tick 25 applies no shake.
                float noise = Mathf.Lerp(4, 0, cameraShakingFrame / 25);
                cameraPos.x += Random.Range(-noise, noise);
                cameraPos.y += Random.Range(-noise, noise);
                cameraScript.transform.position = cameraPos;
            }

        }
        else
        {
            cameraScript.cameraShaking = 0.25f;
            transform.position += new Vector3(movementSpeed * 0.02f, 0, 0);
        }
    }

    void LaserGun() {
        if (!isRotating)
        {
            //LaserGun Rotation
            if (hC.xDirection == 0 || hC.xDistance <= 4) {
                lg_rotation2 = Quaternion.Euler(270, 90, 90);
                lgb_rotation2 = Quaternion.Euler(0, 180, 0);
            } else if (hC.xDirection == 1) {
                lg_rotation2 = Quaternion.Euler(270, 0, 90);
                lgb_rotation2 = Quaternion.Euler(0, 90, 0);
            } else if (hC.xDirection == -1) {
                lg_rotation2 = Quaternion.Euler(270, 179, 90);
                lgb_rotation2 = Quaternion.Euler(0, 270, 0);
            }

            // A new lg goal means the whole gun turns first; the shot waits for a later frame,
            // when the facing already matches.
            if (lg_rotation1 != lg_rotation2) {
                isRotating = true;
                InvokeRepeating("LaserGun_Rotate", 0.0f, 0.02f);
            } else {
                // LaserGunBarrel Rotation
                if (hC.xDirection == 0 || hC.xDistance <= 4) {
                    lgb_rotation2 = Quaternion.Euler(90, 180, 0);
                } else {
                    // Only the x angle comes from the target; the y angle is read from the lgb
                    // goal set just above, so the barrel keeps its facing.
                    float angle = GetAngleBetweenVectors(lgb.position, hC.target.position);
                    if (hC.xDirection == -1) {
                        lgb_rotation2 = Quaternion.Euler(180 + angle, lgb_rotation2.eulerAngles.y, 0);
                    } else if (hC.xDirection == 1) {
                        lgb_rotation2 = Quaternion.Euler(Mathf.Abs(angle), lgb_rotation2.eulerAngles.y, 0);
                    }
                }

                isRotating = true;
                InvokeRepeating("LaserGunBarrel_Rotate", 0.0f, 0.02f);
            }
        }
    }
    void LaserGun_Rotate()
    {
        rotatingFrame++;
        if (rotatingFrame == 1) {
            PlayAudio("turning0", 0.75f, 1);
        }

            // lg and lgb turn together over ticks 1 to 50 with t = frame/50 (tick 25 is halfway);
            // ticks 51 to 99 hold the pose and tick 100 ends the turn.
            if (rotatingFrame <= 50) {
            lg.rotation = Quaternion.Lerp(lg_rotation1, lg_rotation2, rotatingFrame / 50);
            lgb.rotation = Quaternion.Lerp(lgb_rotation1, lgb_rotation2, rotatingFrame / 50);
        }

        // Copying goal to start makes the next lg_rotation1 != lg_rotation2 test false, so the
        // following LaserGun call fires instead of turning again.
        if (rotatingFrame == 100)
        {
            isRotating = false;
            rotatingFrame = 0;
            lg_rotation1 = lg_rotation2;
            lgb_rotation1 = lgb_rotation2;
            CancelInvoke("LaserGun_Rotate");
        }
    }
    void LaserGunBarrel_Rotate()
    {
        rotatingFrame++;

        // Ticks 1 to 40 aim the barrel and play the AudioSource once; tick 40 also starts the
        // charge particles.
        if (rotatingFrame <= 40) {
            lgb.rotation = Quaternion.Lerp(lgb_rotation1, lgb_rotation2, rotatingFrame / 40);
            if (rotatingFrame == 1) myAudio.Play();
        }

        if (rotatingFrame >= 40 && rotatingFrame <= 80) {
            // MainModule is a struct, but Unity applies property sets on it to the particle system
            // itself.
            ParticleSystem.MainModule partMain = lgl_part.main;
            if (rotatingFrame == 40) {
                lgl_part.Play();
            }
            // startSize grows 2 to 4 over ticks 40 to 55, 4 to 8 over 55 to 60, then shrinks 8 to
            // 0 by tick 80; on a shared boundary tick the later line wins, so tick 55 gives 4.
            if (rotatingFrame >= 40 && rotatingFrame <= 55)
                partMain.startSize = Mathf.Lerp(2, 4, (rotatingFrame - 40) / 15);
            if (rotatingFrame >= 55 && rotatingFrame <= 60)
                partMain.startSize = Mathf.Lerp(4, 8, (rotatingFrame - 55) / 5);
            if (rotatingFrame >= 60 && rotatingFrame <= 80)
                partMain.startSize = Mathf.Lerp(8, 0, (rotatingFrame - 60) / 20);

            if (rotatingFrame == 55) {
                lgl_line.enabled = true;
                laserStart = lgl.transform.position; laserDirection = lgb.transform.forward;
                // Zeroing z keeps the beam and its raycast in the z = 0 plane.
                laserStart.z = 0; laserDirection.z = 0;
                lgl_line.startWidth = 1;
                PlayAudio("laser1", 1, 1);
            }

            if (rotatingFrame >= 55 && rotatingFrame <= 65) {
                // The beam reaches (frame - 55) * 8 units, so 0 at tick 55 and 80 at tick 65; its
                // width follows half a sine: 0 at 55, 5 at 60, 0 at 65.
                float angle = (rotatingFrame - 55) * (Mathf.PI / 10); float dist = (rotatingFrame - 55) * 8;

                Vector3 pos1 = laserStart;
                Vector3 pos2 = pos1 + laserDirection * dist;

                lgl_line.SetPosition(0, pos1);
                lgl_line.SetPosition(1, pos2);
                lgl_line.startWidth = Mathf.Sin(angle) * 5;

                laser.origin = pos1;
                laser.direction = laserDirection;
                // The hit test uses the current beam length and only the PlayerObject layer; at
                // tick 55 the length is 0. Both components are checked, so one collider can
                // trigger both calls.
                if (Physics.Raycast(laser, out laserHit, dist, LayerMask.GetMask("PlayerObject")))
                {
                    PlayerMovement player = laserHit.collider.GetComponent<PlayerMovement>();
                    MissleMovement missle = laserHit.collider.GetComponent<MissleMovement>();
                    if (player != null)
                    {
                        player.PlayerDeath();
                    }
                    if(missle != null)
                    {
                        missle.Death(true);
                    }
                }
                Debug.DrawRay(laser.origin, laser.direction * dist, Color.red);
            }

            if (rotatingFrame >= 55 && rotatingFrame <= 80) {
                // The light swells and fades over ticks 55 to 80 as half a sine of 25 ticks,
                // peaking between ticks 67 and 68 at range 100 and intensity 2.5.
                float angle = (rotatingFrame - 55) * (Mathf.PI / 25);
                laserLight.range = Mathf.Sin(angle) * 100;
                laserLight.intensity = Mathf.Sin(angle) * 2.5f;
            }

            if (rotatingFrame == 65) {
                lgl_part.Stop();
                lgl_line.enabled = false;
                partMain.startSize = 2;
            }
        }

        if (rotatingFrame == 80)
        {
            isRotating = false;
            rotatingFrame = 0;
            lgb_rotation1 = lgb_rotation2;
            CancelInvoke("LaserGunBarrel_Rotate");
        }
    }

    /// <summary>
    /// A bomb run lasts 200 ticks; channel[0] counts from 1, so the i = 0 case never matches and
    /// drops are tried at ticks 20, 40, … 180, nine in all.
    /// </summary>
    void b1ab1() {
        hC.channel[0]++;
        float f = hC.channel[0];

        if (f == 1) {
            hC.cd[0] = cooldown_bombDrop;
        }

        for (int i = 0; i < 10; i++) {
            if (f == i * 20) {
     
                // Each try makes as many random picks as there are holders and drops from the
                // first ready one; picks can repeat, so a try can drop nothing even when some
                // holder is ready.
                for (int j = 0; j < bombHolders.Length; j++) {
                    int k = Random.Range(0, bombHolders.Length);
                    MiniBoss_BombHolder script = bombHolders[k].GetComponent<MiniBoss_BombHolder>();
                    if (script.ready) {
                        script.Drop();
                        break;
                    }
                }
                break;
            }
        }

        if (f == 200) {
            hC.channel[0] = 0;
            CancelInvoke("b1ab1");
        }
    }

    /// <summary>
    /// Called every 0.6 s, one missile per call; the eighth call ends the volley, so a volley has
    /// up to 8 missiles over about 4.2 s.
    /// </summary>
    void b1ab2() {
        hC.channel[1]++;
        float f = hC.channel[1];

        // A turret stays busy for 100 ticks (2 s) after Shoot, so these random picks can find no
        // ready turret and fire nothing on that call.
        for (int i = 0; i < shipTurrets.Length; i++) {
            int j = Random.Range(0, shipTurrets.Length);
            MiniBoss_Turret script = shipTurrets[j].GetComponent<MiniBoss_Turret>();
            if (script.ready) {
                script.Shoot();
                break;
            }
        }

        if (f == 8) {
            hC.channel[1] = 0;
            CancelInvoke("b1ab2");
        }
    }
    /// <summary>
    /// Runs 200 ticks (4 s): scattered explosions to tick 145, then a full blast, Death(true) and a
    /// light flash at 150, a camera shake to 175, and a camera pan to 200, after which the object
    /// is destroyed.
    /// </summary>
    void DeathAnimation()
    {
        death_frame++;
        float f = death_frame;

        if (f == 1)
        {
            // Positions are read once from the children of hC.myTransform's second child and stay
            // fixed after that.
            Transform explodeParent = hC.myTransform.GetChild(1);
            int explodeHolderAmount = explodeParent.childCount;
            death_pos = new Vector3[explodeHolderAmount];
            death_isPosUsed = new bool[explodeHolderAmount];
            for (int i = 0; i < explodeHolderAmount; i++)
            {
                death_pos[i] = explodeParent.GetChild(i).transform.position;
            }
        }

        if (f >= 1 && f <= 145)
        {
            // 145 / 29 is integer division and gives a cycle of 5, so explosions fire at tick 1
            // and then at ticks 5, 10, … 140.
            int animation_explodeAmount = 29; int animation_explodeCycle = 145 / animation_explodeAmount;
            for (int i = 0; i < animation_explodeAmount; i++) {
                if (f == i * animation_explodeCycle || f == 1) {
                    
                    // One explosion per firing tick: random picks skip used positions, with up to
                    // one pick per position; once every position has been used, all the flags are
                    // cleared.
                    for (int j = 0; j < death_pos.Length; j++){
                        int explodeRandom = Random.Range(0, death_pos.Length);
                        if (!death_isPosUsed[explodeRandom])
                        {
                            explodedTimes++;
                            death_isPosUsed[explodeRandom] = true;
                            PlayAudio("bomb0", 1, 1);
                            NewParticleSystem("fire01", death_pos[explodeRandom], Vector3.one * Random.Range(15, 20), 1.5f);
                            if (explodedTimes == death_pos.Length)
                            {
                                explodedTimes = 0;
                                for (int k = 0; k < death_pos.Length; k++)
                                {
                                    death_isPosUsed[k] = false;
                                }
                            }
                            break;
                        }
                    }
                    cameraScript.cameraShaking = 0.4f;
                    break;
                }
            }
        }

        if (f == 150)
        {
            for (int i = 0; i < death_pos.Length; i++) {
                NewParticleSystem("fire01", death_pos[i], Vector3.one * Random.Range(20, 30), 1);
            }
            Death(true);

            cameraScript.cameraShaking = 0;
            // The camera position at tick 150 is the base for the shake and the start of the later
            // pan.
            cameraDefaultPos = cameraScript.transform.position;
            death_Light = gameObject.AddComponent<Light>();
            death_Light.range = 10000;
            death_Light.intensity = 0;
            death_Light.color = new Color32(255, 47, 0, 255);
        }

        if (f >= 150 && f <= 175)
        {
            cameraScript.isFollowingThePlayer = false;
            Vector3 cameraPos = cameraDefaultPos;
            // Noise falls from 10 to 0 across ticks 150 to 175, while the light intensity follows
            // half a sine, peaking at 8 near tick 162; at 175 both are 0.
            float noise = Mathf.Lerp(10 , 0, (f - 150) / 25);
            float intensity = Mathf.Sin((f - 150) * (Mathf.PI / 25));
            death_Light.intensity = intensity * 8;
            cameraPos.x += Random.Range(-noise, noise);
            cameraPos.y += Random.Range(-noise, noise);
            cameraScript.transform.position = cameraPos;

            if (f == 175)
            {
                cameraScript.stageLock = 0;
            }
        }
        if (f >= 175 && f <= 200)
        {
            Vector3 pos = hC.target.position;
            // The pan target uses the camera's own offsets and clamps y to cameraMinY..40 so following
            // resumes without a jump.
            pos.y = Mathf.Clamp((pos.y + cameraScript.cameraYOffSet), cameraScript.cameraMinY, 40);
            pos.z = cameraScript.cameraZOffSet;
            // The pan reaches the target spot exactly at tick 200, the same tick on which
            // following is turned back on.
            cameraScript.transform.position = Vector3.Lerp(cameraDefaultPos, pos, (f - 175) / 25);

            if (f == 200)
            {
                cameraScript.isFollowingThePlayer = true;
            }
        }

        if (f == 200)
        {
            CancelInvoke("DeathAnimation");
            Destroy(this.gameObject);
        }
    }
}
