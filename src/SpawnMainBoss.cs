/*
 * Runs the main boss entrance once the camera passes x 3150 and reaches y 0 or below: it locks the
 * stage, clears enemies and hazards, then plays a timed sequence through Spawn every 0.02 s. The
 * sequence fades out the music, grows and raises a placeholder boss, hides a swap to the real
 * bossPrefab behind a white flash, and finally hands the UI references to its MainBoss and enables
 * it. frame counts the ticks and selects each step.
 */
using UnityEngine.UI;
using UnityEngine;

public class SpawnMainBoss : FunctionList {
    Color[] colorFade = new Color[4];
    Vector3[] scaleLerp = new Vector3[2];
    public GameObject bossSpawn;
    public GameObject bossPrefab;
    public Image ui_bossProfile, ui_whitePage;
    public Slider ui_bossHealth, ui_bossHealth_transparent;
    public Renderer water;
    public Material[] water_mat;

    InGameUI uiScript;
    GameObject boss;
    Transform enemyHolder;
    bool isMainBossSpawned;
    CameraMovement cameraScript;

    float frame;

    AudioSource backGroundMusic;

    Renderer[] bossRenderer;

    void Start() {
        water_mat = water.materials;
        colorFade[0] = new Color(0, 0, 0, 0);
        colorFade[1] = new Color(1, 1, 1, 1);
        colorFade[2] = new Color(1, 1, 1, 0);
        colorFade[3] = new Color(1, 1, 1, 1);
        scaleLerp[0] = new Vector3(0.1f, 0.1f, 0.1f);
        scaleLerp[1] = scaleLerp[0] * 30;
        uiScript = GameObject.Find("Script Holder").GetComponent<InGameUI>();
        enemyHolder = GameObject.Find("Enemy Objects").transform;
        cameraScript = GameObject.Find("Main Camera").GetComponent<CameraMovement>();
        backGroundMusic = cameraScript.GetComponent<AudioSource>();
    }

	void Update () {
        // stageLock is set on every frame past 3150 until the camera's y reaches 0;
        // isMainBossSpawned keeps the sequence from starting twice.
        if (!isMainBossSpawned && cameraScript.currentX >= 3150)
        {
            cameraScript.stageLock = 3200;
            if (cameraScript.currentY <= 0)
            {
                RemoveEverything();
                isMainBossSpawned = true;
                InvokeRepeating("Spawn", 0.0f, 0.02f);
            }
        }
	}

    void RemoveEverything()
    {
        GameObject.Find("Script Holder").GetComponent<EnemySpawn>().enabled = false;
        int enemyAmount = enemyHolder.childCount;
        GameObject hazards = GameObject.Find("Hazards");
        // The count is read before the loop, and Destroy takes effect at frame end, so the child
        // indexes stay valid while looping.
        for (int i = 0; i < enemyAmount; i++)
        {
            Destroy(enemyHolder.GetChild(i).gameObject);
        }
        Destroy(hazards);
    }
    void Spawn()
    {
        frame++;

        // While the volume is above 0, frame is pushed back to 0 each tick and the volume drops by
        // 0.01, so from 1 the fade takes about 100 ticks (2 s) before frame can reach 2.
        if (frame == 1 && backGroundMusic.volume > 0) {
            frame = 0;
            backGroundMusic.volume -= 0.01f;
        }

        if (frame == 2) {
            backGroundMusic.volume = 1;
            backGroundMusic.clip = Resources.Load("Audio/BGM/[MapleStory BGM] Horntail") as AudioClip;
            backGroundMusic.Play();
        }

        if (frame == 3)
        {
            boss = Instantiate(bossSpawn, new Vector3(3225, -20, 0), Quaternion.Euler(0, 0, 0), enemyHolder);
            bossRenderer = boss.GetComponentsInChildren<Renderer>();
            uiScript.pauseTimer = true;
            uiScript.tx_timer.text = "Infinity";
        }

        if (frame >= 3 && frame <= 203)
        {
            // Over ticks 3 to 203 the placeholder rises 0.05 per tick (about 10 units) and scales
            // from 0.1 to 3, while its materials go from _LerpValue 0 and transparent black to 1
            // and opaque white.
            float progress = ((frame - 3) / 200);
            boss.transform.position += new Vector3(0, 0.05f, 0);
            boss.transform.localScale = Vector3.Lerp(scaleLerp[0], scaleLerp[1], progress);
            for (int i = 0; i < bossRenderer.Length; i++)
            {
                bossRenderer[i].material.SetFloat("_LerpValue", Mathf.Lerp(0, 1, progress));
                bossRenderer[i].material.color = Color.Lerp(colorFade[0], colorFade[1], progress);
            }
        }

        if (frame == 200) {
            water_mat[1].SetFloat("_Intensity", 50);
        }

        if (frame >= 100 && frame <= 300) {
            float progress = ((frame - 100) / 200);
            water_mat[1].SetFloat("_Intensity", Mathf.Lerp(50, 0, progress));
        }

        // The white overlay fills in over ticks 295 to 300, the swap happens at 300 under full
        // white, and ticks 300 to 350 fade the overlay out.
        if (frame >= 295 && frame <= 300)
        {
            float progress = (frame - 295) / 5;
            ui_whitePage.color = Color.Lerp(colorFade[2], colorFade[3], progress);
        }

        if (frame == 300)
        {
            // The real boss takes the placeholder's final scale, position and rotation, so it
            // appears in the same place.
            Vector3 scale = boss.transform.localScale;
            Vector3 position = boss.transform.position;
            Quaternion rotation = boss.transform.rotation;
            ui_bossHealth.gameObject.SetActive(true);
            ui_bossProfile.gameObject.SetActive(true);
            ui_bossHealth_transparent.gameObject.SetActive(true);
            Destroy(boss.gameObject);
            boss = Instantiate(bossPrefab, position, rotation, enemyHolder);
            boss.transform.localScale = scale;
        }

        if (frame >= 300 && frame <= 350)
        {
            float progress = (frame - 300) / 50;
            ui_whitePage.color = Color.Lerp(colorFade[3], colorFade[2], progress);
        }

        if (frame == 350)
        {
            CancelInvoke("Spawn");
            // The UI fields are assigned before the MainBoss script is enabled, and the sphere
            // collider is enabled in the same tick.
            MainBoss script = boss.GetComponent<MainBoss>();
            boss.GetComponent<SphereCollider>().enabled = true;
            script.ui_whitePage = ui_whitePage;
            script.ui_bossHealth = ui_bossHealth;
            script.ui_bossProfile = ui_bossProfile;
            script.ui_bossHealthTransparent = ui_bossHealth_transparent;
            script.enabled = true;
        }
    }
}
