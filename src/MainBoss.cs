/*
 * Runs a boss enemy that has five timed abilities, a two-layer health bar and a scripted death
 * sequence that ends by loading the "Win" scene. Each ability is a stepped routine that
 * InvokeRepeating calls every 0.02 s. The routine counts its steps in hC.channel[n], writes its
 * cooldown into hC.cd[n] on step 1, and on its last step resets the counter and cancels itself.
 * Update starts the two movement routines and applies the xMove/yMove they set. AutoSpell starts
 * the three attacks. HealthSlider starts DeathAnimation once when health reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainBoss : EnemyData
{
    [Space]

    [Header("Individual Data")]
    [Header("Abilities")]
    public float cooldown_track;
    public float cooldown_charge;
    public float cooldown_shoot;
    public float cooldown_gatling;
    public float cooldown_volcano;

    /// <summary>
    /// Displacement added to the boss position on every Update frame while health is above zero.
    /// B2ab1 sets yMove and B2ab2 sets xMove, and each routine puts its value back to zero when it
    /// finishes.
    /// </summary>
    private float xMove;
    private float yMove;

    /// <summary>
    /// True from step 1 to step 59 of the charge, and AutoSpell will not start the missile volley
    /// while it is set.
    /// </summary>
    private bool isCharging;

    private GameObject b2ab3_prefabs;
    private Transform b2ab3_topGun;
    private Transform b2ab3_BottomGun;
    private GameObject b2ab3_bullet;
    private Transform[] b2ab3_gunHole;
    /// <summary>
    /// Index 0→1 is the top gun's turn and index 2→3 is the bottom gun's turn. B2ab3 lerps forward
    /// through these pairs and then back.
    /// </summary>
    private Quaternion[] b2ab3_rot = new Quaternion[4];

    private Transform[] b2ab4_gun;
    private Transform[] b2ab4_gunHole;
    private GameObject b2ab4_bullet;
    /// <summary>
    /// Picks which of the two gatling holes fires next. It is toggled before each shot, so the
    /// first shot comes from hole 1 and later shots alternate.
    /// </summary>
    private int b2ab4_bulletOrder;

    private Transform b2ab5_top;
    private GameObject b2ab5_bigMine;

    [HideInInspector]
    public Image ui_whitePage;
    [HideInInspector]
    public Image ui_bossProfile;
    [HideInInspector]
    public Slider ui_bossHealth;
    [HideInInspector]
    public Slider ui_bossHealthTransparent;
    /// <summary>
    /// Start colour (transparent white) and end colour (opaque black) for the white page fade in
    /// DeathAnimation.
    /// </summary>
    private Color[] colorFade = new Color[2];
    /// <summary>
    /// Value of the trailing bar. HealthSlider lets it fall slowly toward health, so recent damage
    /// shows as a fading strip.
    /// </summary>
    private float ui_bossHealthTransparentValue;

    private bool isDead;
    /// <summary>
    /// Step counter for DeathAnimation, which is driven every 0.02 s like the ability counters.
    /// </summary>
    private float deadFrame;
    private float explodedTimes;
    private Vector3[] death_pos;
    private bool[] isPointUsed;

    private CameraMovement cameraScript;

    private Transform model;
    private Transform[] children;
    private Transform spawnHolder;
    private AudioSource backGroundMusic;

    private void Start()
    {
        // AutoSpell is scheduled here with a 2 s delay, so attacks cannot start before the UI
        // sliders below are given their maximum.
        AbilitySetUp();

        model = hC.myTransform.GetChild(0);
        spawnHolder = GameObject.Find("Spawned Objects").transform;

        colorFade[0] = new Color(1, 1, 1, 0);
        colorFade[1] = new Color(0, 0, 0, 1);

        cameraScript = GameObject.Find("Main Camera").GetComponent<CameraMovement>();
        backGroundMusic = cameraScript.GetComponent<AudioSource>();

        // The maximums are set from the starting health. The 80% and 60% gates in AutoSpell are
        // therefore fractions of the starting health.
        ui_bossHealth.maxValue = health;
        ui_bossHealth.value = health;
        ui_bossHealthTransparent.maxValue = health;
        ui_bossHealthTransparent.value = health;
        ui_bossHealthTransparentValue = health;
    }

    void AbilitySetUp()
    {
        hC.cd = new float[5];
        hC.channel = new float[5];

        // Each cooldown is the inspector value plus a fixed base. For example, an inspector value
        // of 0 for cooldown_charge gives 3.5.
        cooldown_track += 0.5f;
        cooldown_charge += 3.5f;
        cooldown_shoot += 1.6f;
        cooldown_gatling += 2.2f;
        cooldown_volcano += 5f;

        InvokeRepeating("AutoSpell", 2, 0.10f);

        b2ab3_topGun = transform.GetChild(0).GetChild(0).GetChild(0);
        b2ab3_BottomGun = transform.GetChild(0).GetChild(0).GetChild(1);

        b2ab3_gunHole = new Transform[6];
        b2ab3_gunHole[0] = b2ab3_topGun.GetChild(0).GetChild(0);
        b2ab3_gunHole[1] = b2ab3_topGun.GetChild(0).GetChild(1);
        b2ab3_gunHole[2] = b2ab3_topGun.GetChild(0).GetChild(2);
        b2ab3_gunHole[3] = b2ab3_BottomGun.GetChild(0).GetChild(0);
        b2ab3_gunHole[4] = b2ab3_BottomGun.GetChild(0).GetChild(1);
        b2ab3_gunHole[5] = b2ab3_BottomGun.GetChild(0).GetChild(2);

        b2ab3_rot[0] = Quaternion.Euler(135f, -90, 0);
        b2ab3_rot[1] = Quaternion.Euler(270f, -90, 0);
        b2ab3_rot[2] = Quaternion.Euler(45f, -90, 0);
        b2ab3_rot[3] = Quaternion.Euler(270f, -90, 0);

        b2ab3_bullet = Resources.Load("Weapons/wp_mainboss_missle") as GameObject;

        b2ab4_gun = new Transform[2];
        b2ab4_gunHole = new Transform[2];
        b2ab4_gun[0] = transform.GetChild(0).GetChild(1).GetChild(0);
        b2ab4_gun[1] = transform.GetChild(0).GetChild(1).GetChild(1);
        b2ab4_gunHole[0] = b2ab4_gun[0].GetChild(0).GetChild(0);
        b2ab4_gunHole[1] = b2ab4_gun[1].GetChild(0).GetChild(0);

        b2ab4_bullet = Resources.Load("Weapons/wp_mainboss_bullet") as GameObject;

        b2ab5_top = transform.GetChild(0).GetChild(2);
        b2ab5_bigMine = Resources.Load("Weapons/wp_mainboss_bigmine") as GameObject;
    }

    private void Update()
    {
        HealthSlider();

        if (health > 0)
        {
            // In this else-if chain, tracking and charging are only started while xMove and yMove
            // are both zero.
            if (xMove != 0 || yMove != 0)
            {
                // The moved position is clamped before it is written back, which keeps the boss
                // inside its arena box.
                Vector3 position = hC.myTransform.position + new Vector3(xMove, yMove, 0);
                position.x = Mathf.Clamp(position.x, 3175f, 3225f);
                position.y = Mathf.Clamp(position.y, -26.5f, 24.5f);
                hC.myTransform.position = position;
            }
            else if (hC.cd[0] <= 0 && hC.yDistance >= 0.1f)
            {
                InvokeRepeating("B2ab1", 0, 0.02f);
            }
            else if (hC.cd[1] <= 0 && hC.xDistance >= 25)
            {
                InvokeRepeating("B2ab2", 0, 0.02f);
            }
        }
    }

    /// <summary>
    /// Called every 0.1 s. The three checks are independent ifs, so more than one attack can start
    /// on the same tick. Each attack also keeps running after the others have started.
    /// </summary>
    private void AutoSpell()
    {
        if (health > 0)
        {
            if (!isCharging && hC.cd[2] <= 0 && hC.yDistance <= 10)
            {
                InvokeRepeating("B2ab3", 0, 0.02f);
            }

            // Also needs those exact hC.yDirection and hC.xDirection values, and health at or
            // below 80% of its starting value.
            if (hC.cd[3] <= 0 && hC.yDirection == 1 && hC.xDirection == -1 && hC.xDistance <= 25 && health <= ui_bossHealth.maxValue * 0.8f)
            {
                InvokeRepeating("B2ab4", 0, 0.02f);
            }

            // Mines are only considered once health is at or below 60% of its starting value.
            if (hC.cd[4] <= 0 && hC.xDistance <= 40 && health <= ui_bossHealth.maxValue * 0.6f)
            {
                InvokeRepeating("B2ab5", 0, 0.02f);
            }
        }
    }

    private void B2ab1()
    {
        hC.channel[0]++;
        float channel = hC.channel[0];

        if (channel == 1)
        {
            hC.cd[0] = cooldown_track;
            // The vertical gap is capped at ±30 and then divided by 25. For example, a gap of 50
            // gives 30 / 25 = 1.2 units per frame, which Update applies until step 25 clears it.
            yMove = Mathf.Clamp(hC.target.position.y - hC.myTransform.position.y, -30, 30) / 25;
        }

        if (channel == 25)
        {
            yMove = 0;
            hC.channel[0] = 0;
            CancelInvoke("B2ab1");
        }
    }

    private void B2ab2()
    {
        hC.channel[1]++;
        float channel = hC.channel[1];

        if (channel == 1)
        {
            hC.cd[1] = cooldown_charge;
            // The charge moves fast to the left for steps 1–39, drifts right at 0.1 for steps
            // 40–59, and returns at 0.5 until step 175. Update's clamp keeps every phase inside
            // the arena.
            xMove = -1.5f;
            isCharging = true;
        }

        if (channel == 40)
        {
            xMove = 0.1f;
        }

        if (channel == 60)
        {
            xMove = 0.5f;
            isCharging = false;
        }

        if (channel == 175)
        {
            xMove = 0;
            hC.channel[1] = 0;
            CancelInvoke("B2ab2");
        }
    }

    private void B2ab3()
    {
        hC.channel[2]++;
        float channel = hC.channel[2];

        if (channel == 1)
        {
            hC.cd[2] = cooldown_shoot;
            PlayAudio("turning0", 0.75f, 2.5f);
        }

        if (channel >= 1 && channel <= 20)
        {
            // The value goes from 0.05 at step 1 to 1 at step 20, so the guns reach their firing
            // pose at the end of this phase.
            float lerp = channel / 20;

            Quaternion turnPhase0 = Quaternion.Lerp(b2ab3_rot[0], b2ab3_rot[1], lerp);
            Quaternion turnPhase1 = Quaternion.Lerp(b2ab3_rot[2], b2ab3_rot[3], lerp);

            b2ab3_topGun.rotation = turnPhase0;
            b2ab3_BottomGun.rotation = turnPhase1;
        }

        if (channel >= 30 && channel <= 50)
        {
            for (int i = 0; i < b2ab3_gunHole.Length; i++)
            {
                // The six holes fire one at a time on steps 30, 33, 36, 39, 42 and 45. There is a
                // 3-step gap between shots.
                if (channel == 30 + i * 3)
                {
                    GameObject bullet = Instantiate(b2ab3_bullet, b2ab3_gunHole[i].position, Quaternion.Euler(0, 0, 0), hC.spawnHoder);
                    Rigidbody rb = bullet.GetComponent<Rigidbody>();
                    Vector3 speed = new Vector3(-80, 0, 0);
                    rb.velocity = speed;
                    Destroy(bullet, 1.5f);
                    PlayAudio("shoot0", 1, 1);
                }
            }
        }

        if (channel >= 60 && channel <= 80)
        {
            float lerp = (channel - 60) / 20;

            Quaternion turnPhase0 = Quaternion.Lerp(b2ab3_rot[1], b2ab3_rot[0], lerp);
            Quaternion turnPhase1 = Quaternion.Lerp(b2ab3_rot[3], b2ab3_rot[2], lerp);

            b2ab3_topGun.rotation = turnPhase0;
            b2ab3_BottomGun.rotation = turnPhase1;
        }

        if (channel == 80)
        {
            hC.channel[2] = 0;
            CancelInvoke("B2ab3");
        }
    }

    private void B2ab4()
    {
        hC.channel[3]++;
        float channel = hC.channel[3];

        if (channel == 1)
        {
            hC.cd[3] = cooldown_gatling;
            PlayAudio("shoot3", 1, 2);
        }

        if (channel >= 1 && channel <= 100)
        {
            // Both guns get gun 1's angle plus 30° each step, so they spin in sync. For example,
            // 350° becomes 380°, which wraps to 20°.
            Vector3 rotation = b2ab4_gun[1].transform.localRotation.eulerAngles;
            rotation.z += 30;
            if (rotation.z >= 360) rotation.z -= 360;
            b2ab4_gun[0].localRotation = Vector3toQuaternion(rotation);
            b2ab4_gun[1].localRotation = Vector3toQuaternion(rotation);
        }

        if (channel >= 10 && channel <= 110)
        {
            for (int i = 0; i < 100; i++)
            {
                // Shots fall on the even steps from 10 to 110, which gives 51 bullets. The break
                // stops the loop once the matching i is found.
                if (channel == 10 + i * 2)
                {
                    b2ab4_bulletOrder++;
                    if (b2ab4_bulletOrder == 2) b2ab4_bulletOrder = 0;
                    GameObject bullet = Instantiate(b2ab4_bullet, b2ab4_gunHole[b2ab4_bulletOrder].position, Quaternion.Euler(0, 0, 0), hC.spawnHoder);
                    Rigidbody rb = bullet.GetComponent<Rigidbody>();
                    Vector3 speed = new Vector3(-45, 45, 0);
                    // Moves the collider's local centre back by the bullet's spawn z.
                    bullet.GetComponent<SphereCollider>().center = new Vector3(0, 0, -bullet.transform.position.z);
                    rb.velocity = speed;
                    Destroy(bullet, 1f);
                    break;
                }
            }
        }

        if (channel == 110)
        {
            hC.channel[3] = 0;
            CancelInvoke("B2ab4");
        }
    }

    private void B2ab5()
    {
        hC.channel[4]++;
        float channel = hC.channel[4];

        if (channel == 1)
        {
            hC.cd[4] = cooldown_volcano;
        }

        if (channel >= 1 && channel <= 250)
        {
            for (int i = 0; i < 10; i++)
            {
                // With channel starting at 1, mines spawn on steps 25, 50, …, 225.
                if (channel == i * 25)
                {
                    GameObject mine = Instantiate(b2ab5_bigMine, b2ab5_top.position, Quaternion.Euler(0, 0, 0), hC.spawnHoder);
                    EnemyWeapon script = mine.GetComponent<EnemyWeapon>();
                    // The integer overloads of Random.Range exclude the maximum. The first
                    // argument is therefore −25 to 24 and the third is −1 or 0.
                    script.b2ab5_bigMine(Random.Range(-25, 25), 60, Random.Range(-1, 1), 1);
                    // Picks one of "BigMine0", "BigMine1" or "BigMine2".
                    PlayAudio("BigMine" + Random.Range(0, 3), 1, 1);
                }
            }
        }

        if (channel == 250)
        {
            hC.channel[4] = 0;
            CancelInvoke("B2ab5");
        }
    }

    private void HealthSlider()
    {
        if (ui_bossHealthTransparentValue > 0)
        {
            // The front bar jumps straight to health, while the trailing bar below catches up over
            // several frames.
            ui_bossHealth.value = health;

            if (ui_bossHealthTransparentValue > health)
            {
                // Each frame the trailing bar drops 5% of the remaining gap, but never less than
                // 0.02. For example, a gap of 100 drops it by 5, while a gap of 0.2 still drops it
                // by 0.02 instead of 0.01.
                float fade = Mathf.Clamp((ui_bossHealthTransparentValue - health) * 0.05f, 0.02f, 100);
                ui_bossHealthTransparentValue -= fade;
                ui_bossHealthTransparent.value = ui_bossHealthTransparentValue;
            }

            if (ui_bossHealthTransparentValue <= 0)
            {
                // Once the trailing bar has emptied, the profile's first child is shown.
                ui_bossProfile.transform.GetChild(0).gameObject.SetActive(true);
            }
        }

        if (health <= 0 && !isDead)
        {
            // isDead makes this block run only once.
            isDead = true;
            // The attacks are cancelled here. The movement routines stop having an effect because
            // Update only applies movement while health is above zero.
            CancelInvoke("B2ab3");
            CancelInvoke("B2ab4");
            CancelInvoke("B2ab5");
            InvokeRepeating("DeathAnimation", 0, 0.02f);
        }
    }

    private void DeathAnimation()
    {
        deadFrame++;
        float channel = deadFrame;

        if (channel == 1)
        {
            // On step 1 the world positions of every child of the boss's second child are cached
            // as explosion points.
            Transform explodeParent = hC.myTransform.GetChild(1);
            int count = explodeParent.childCount;
            death_pos = new Vector3[count];
            isPointUsed = new bool[count];
            for (int i = 0; i < count; i++)
            {
                death_pos[i] = explodeParent.GetChild(i).transform.position;
            }
        }

        if (channel >= 1 && channel <= 200)
        {
            int explodeAmount = 25;
            int explodeCycle = 200 / explodeAmount;
            for (int i = 0; i < explodeAmount; i++)
            {
                // explodeCycle is 200 / 25 = 8, so a burst fires on frame 1 and then on frames 8, 16,
                // … up to 192. The break stops any later i from firing the same frame twice.
                if (channel == 1 || channel == explodeCycle * i)
                {
                    // Picks random indices until it finds a point not yet used in this round. When
                    // the last point of a round is used, every flag is cleared so the next round
                    // can use them all again.
                    while (true)
                    {
                        int j = Random.Range(0, death_pos.Length);
                        if (!isPointUsed[j])
                        {
                            explodedTimes++;
                            isPointUsed[j] = true;
                            // Each burst detaches two random model pieces.
                            DropChild();
                            DropChild();
                            PlayAudio("bomb0", 1, 1);
                            NewParticleSystem("fire04", death_pos[j], Vector3.one * Random.Range(2, 4), 5);

                            if (explodedTimes == death_pos.Length)
                            {
                                explodedTimes = 0;
                                for (int k = 0; k < death_pos.Length; k++)
                                {
                                    isPointUsed[k] = false;
                                }
                            }
                            break;
                        }
                    }
                    // The camera shake is set again on every burst frame.
                    cameraScript.cameraShaking = 0.4f;
                    break;
                }
            }
        }

        if (channel == 201)
        {
            // On step 201, after the last burst, the boss UI is removed.
            Destroy(ui_bossHealth.gameObject);
            Destroy(ui_bossHealthTransparent.gameObject);
            Destroy(ui_bossProfile.gameObject);
        }

        if (channel >= 250 && channel <= 500)
        {
            // Runs over steps 250–500 (about 5 s at 0.02 s per step). For example, step 375 gives
            // 0.5: the page is half way to opaque black and the music is at half volume.
            float progress = (channel - 250) / 250;
            ui_whitePage.color = Color.Lerp(colorFade[0], colorFade[1], progress);
            backGroundMusic.volume = Mathf.Lerp(1, 0, progress);
        }

        if (channel == 500)
        {
            // The scene is loaded roughly 10 s after death (500 steps × 0.02 s).
            SceneManager.LoadScene("Win");
        }
    }

    private void DropChild()
    {
        if (model.childCount > 0)
        {
            // GetComponentsInChildren includes the model itself at index 0, and the range starts
            // at 1, so only descendants are chosen. Those can be grandchildren as well as direct
            // children.
            children = model.GetComponentsInChildren<Transform>();
            GameObject item = children[Random.Range(1, children.Length)].gameObject;
            // Reparenting to the spawn holder detaches the piece from the boss, so the piece is no
            // longer counted by model.childCount or found by later calls.
            item.transform.parent = spawnHolder;
            Rigidbody itemRB = item.AddComponent<Rigidbody>();
            // Random integer components are scaled by 5. This flings the piece mostly upward and
            // toward negative z, and it is destroyed after 1.5 s.
            itemRB.velocity = new Vector3(Random.Range(-5, 5), Random.Range(-5, 20), Random.Range(-10, -5)) * 5;
            itemRB.angularVelocity = new Vector3(Random.Range(-50, 50), Random.Range(-50, 200), Random.Range(-100, -50));
            Destroy(item, 1.5f);
        }
    }
}
