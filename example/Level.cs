/*
 * Build resets Engine and registers sound clips, particle effects and weapon prefabs under
 * Resources paths. It then creates the scene object by object, sets each script's fields, and
 * takes prefab roots out of the scene with Engine.Asset so that SceneBuilt does not wake them.
 * Scripts added before Engine.SceneBuilt only have their null arrays and serializable fields
 * filled, so the scene's Awake calls all run in that last call and Start waits for the first
 * frame. Run turns input words into Engine's held axes, buttons and keys, then steps frames;
 * Screen sums up the result in one line. The weapon assets must be registered before SeaMinesAt,
 * which loads one of them by path.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the level's scene and its prefabs in code, as Unity would load them, with
/// the names, child orders and inspector values that the scripts look up, then runs its frames on
/// the player's inputs.
/// </summary>
public class Level
{
    /// <summary>
    /// Set by Build. Run uses Actions for the resume and quit words, and Screen reads Player, UI,
    /// Camera, ContinueText, Menu and BossHealth.
    /// </summary>
    public CameraMovement Camera;
    public PlayerMovement Player;
    public InGameUI UI;
    public EnemySpawn Spawner;
    public PauseMenu Pause;
    public ButtonActions Actions;
    public Turret1 Turret1;
    public Turret2 Turret2;
    public IceShooter IceShooter;
    public SeaMineExplode SeaMines;
    public IceBerg IceBerg;
    public Text ContinueText;
    public Slider BossHealth;
    public GameObject Menu;

    /// <summary>
    /// Each name becomes a one-second clip under Audio/SoundEffect/ plus the name.
    /// </summary>
    static readonly string[] Sounds =
    {
        "shoot0", "shoot1", "shoot2", "shoot3", "bomb0", "crash0", "explosion0", "explosion1", "explosion2", "explosion4",
        "freezing0", "freezing1", "iceberg0", "iceberg1", "laser1", "turning0", "water0", "water1", "BigMine0", "BigMine1", "BigMine2",
    };

    /// <summary>
    /// The only words Run accepts; a single word outside this list makes Run throw before any held
    /// input is changed.
    /// </summary>
    static readonly string[] Inputs = { "left", "right", "up", "down", "fire1", "fire2", "cancel", "escape", "r", "resume", "quit" };

    /// <summary>
    /// Each name becomes a particle-system asset under Effects/, for example Effects/smoke01; the
    /// names match the death particles set below.
    /// </summary>
    static readonly string[] Effects = { "fire01", "fire02", "fire03", "fire04", "smoke01", "water splash01" };

    public static Level Build()
    {
        // Clears the objects, assets, invokes, held input and requests of any earlier level, so
        // each Build starts from an empty engine at frame 0.
        Engine.Reset();
        // A new level starts unpaused, as a fresh start of the game does.
        FunctionList.isPaused = false;
        var level = new Level();

        foreach (string sound in Sounds)
            Engine.AddResource("Audio/SoundEffect/" + sound, new AudioClip(sound, 1f));
        // The boss music, under the path that SpawnMainBoss loads it from.
        Engine.AddResource("Audio/BGM/[MapleStory BGM] Horntail", new AudioClip("boss music", 120f));
        foreach (string effect in Effects)
        {
            var fx = new GameObject(effect);
            fx.AddComponent<ParticleSystem>();
            // Asset takes the object out of the scene list before it is registered, so SceneBuilt
            // never wakes it and no frame updates it.
            Engine.AddResource("Effects/" + effect, Engine.Asset(fx));
        }
        // The last argument turns on gravity, so of the four player shots only the dropped bomb
        // falls; the others get a Rigidbody that ignores gravity.
        PlayerWeapon("wp_player0", PlayerMissleType.Forward, SpecifiedTypeB.weapon_playerForward, false);
        PlayerWeapon("wp_player1", PlayerMissleType.Upward, SpecifiedTypeB.weapon_playerUpward1, false);
        PlayerWeapon("wp_player2", PlayerMissleType.Upward2, SpecifiedTypeB.weapon_playerUpward2, false);
        PlayerWeapon("wp_player3", PlayerMissleType.Down, SpecifiedTypeB.weapon_playerDropBomb, true);
        // The numbers are movement speeds, and the flag gives the weapon a gravity-free Rigidbody;
        // the turret2 shot, the miniboss bomb and missile, and the big mine get none.
        EnemyWeaponAsset("wp_submarine1", SpecifiedTypeB.weapon_submarine1, 20f, true);
        EnemyWeaponAsset("wp_submarine2", SpecifiedTypeB.weapon_submarine2, 15f, true);
        EnemyWeaponAsset("wp_air force1", SpecifiedTypeB.weapon_airForce1, 10f, true);
        EnemyWeaponAsset("wp_turret1", SpecifiedTypeB.weapon_turret1, 0f, true);
        // FixColliderCenter is added after the object became an asset, so it is not woken now, but
        // Clone copies every component, so each spawned copy carries it.
        EnemyWeaponAsset("wp_turret2", SpecifiedTypeB.weapon_turret2, 0f, false).gameObject.AddComponent<FixColliderCenter>();
        EnemyWeaponAsset("wp_seamine", SpecifiedTypeB.weapon_seaMine, 15f, true);
        EnemyWeaponAsset("wp_miniboss bomb", SpecifiedTypeB.weapon_miniBoss_dropBomb, 0f, false).gameObject.AddComponent<FixColliderCenter>();
        EnemyWeapon missle = EnemyWeaponAsset("wp_miniboss missle", SpecifiedTypeB.weapon_miniBoss_tracingMissle, 0f, false);
        missle.gameObject.AddComponent<FixColliderCenter>();
        // It cruises until it is near the player, so it tracks the player's distance.
        missle.isOffensive = true;
        EnemyWeaponAsset("wp_mainboss_missle", SpecifiedTypeB.weapon_mainBoss_missle, 0f, true);
        EnemyWeaponAsset("wp_mainboss_bullet", SpecifiedTypeB.weapon_mainBoss_bullet, 0f, true);
        EnemyWeaponAsset("wp_mainboss_bigmine", SpecifiedTypeB.weapon_mainBoss_bigMine, 0f, false);

        // ===Camera and water===
        var camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(0f, 10f, -35f);
        var music = camera.AddComponent<AudioSource>();
        music.clip = new AudioClip("level music", 120f);
        music.Play();
        level.Camera = camera.AddComponent<CameraMovement>();
        level.Camera.gameState_end = 3200f;
        camera.AddComponent<DebugQuitScript>();
        var water = new GameObject("Water");
        var waterRenderer = water.AddComponent<Renderer>();
        // Assigning two materials marks the renderer as owning them, so later reads of materials
        // return arrays holding these same two Material objects.
        waterRenderer.materials = new[] { new Material(), new Material() };
        level.Camera.waterTransform = water.transform;

        // ===Player===
        var player = new GameObject("Player") { layer = LayerMask.NameToLayer("PlayerObject") };
        var body = player.AddComponent<Rigidbody>();
        body.useGravity = false;
        // Only x and y can change and the body never turns, which keeps the player at its starting
        // z.
        body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        var capsule = player.AddComponent<CapsuleCollider>();
        capsule.radius = 1f;
        capsule.height = 3f;
        var model = Child("Model", player);
        model.AddComponent<Renderer>();
        model.AddComponent<ParticleSystem>();
        // The shield's sphere of radius 3 is wider than the player's capsule of radius 1.
        var shield = Child("Shield", player);
        shield.AddComponent<Renderer>();
        shield.AddComponent<SphereCollider>().radius = 3f;
        shield.AddComponent<ShieldPretection>();
        shield.SetActive(false);
        // Shoot points sit relative to the player: Front 2.5 along x, Upward 1.5 above and Down 2
        // below.
        var shootPoints = Child("Shoot Points", player);
        Child("Front", shootPoints, 2.5f);
        Child("Upward", shootPoints, 0f, 1.5f);
        Child("Down", shootPoints, 0f, -2f);
        level.Player = player.AddComponent<PlayerMovement>();
        level.Player.ut_owner = OwningPlayer.player;
        level.Player.ut_typeA = SpecifiedTypeA.thePlayer;
        level.Player.movementSpeed = 30f;
        level.Player.attackSpeed_x = 0.5f;
        level.Player.myCamera = level.Camera;
        level.Player.frozenDuration = 2f;
        level.Player.iceCubePrefab = PlayerIcePrefab();
        level.Camera.thePlayer = player.transform;

        // ===Canvas===
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        Text timer = Ui<Text>("Timer", canvas);
        Text score = Ui<Text>("Score", canvas);
        Image shieldIcon = Ui<Image>("Shield Icon", canvas);
        Slider shieldBar = Ui<Slider>("Shield Bar", canvas);
        // The slider clamps every value written to the shield bar to the range 0 through 5.
        shieldBar.maxValue = 5f;
        // Screen counts the enabled icons among these three as the lives shown.
        level.Player.lifeIcon = new[] { Ui<Image>("Life 1", canvas), Ui<Image>("Life 2", canvas), Ui<Image>("Life 3", canvas) };
        // Player and Level share one Text, so Screen shows, quoted, whatever the player script
        // writes there once it is not empty.
        level.Player.continueText = level.ContinueText = Ui<Text>("Continue", canvas);
        level.Player.cracking_red = Ui<Image>("Red Flash", canvas);
        // Red at alpha 0, so the flash starts invisible.
        level.Player.cracking_red.color = new Color(1f, 0f, 0f, 0f);
        // Ui hands back the RectTransform the object was made with, and the six glass images under
        // it start disabled.
        GameObject glass = Ui<RectTransform>("cracking glass", canvas).gameObject;
        for (int i = 0; i < 6; i++)
            Ui<Image>("Glass " + i, glass).enabled = false;
        Image profile = Ui<Image>("Boss Profile", canvas);
        // The defeated badge is a child of the profile, and both start inactive.
        Ui<Image>("Boss Defeated", profile.gameObject).gameObject.SetActive(false);
        profile.gameObject.SetActive(false);
        level.BossHealth = Ui<Slider>("Boss Health", canvas);
        level.BossHealth.gameObject.SetActive(false);
        Slider bossHealthTrail = Ui<Slider>("Boss Health Trail", canvas);
        bossHealthTrail.gameObject.SetActive(false);
        Image whitePage = Ui<Image>("White Page", canvas);
        whitePage.color = new Color(1f, 1f, 1f, 0f);
        // Screen reports the game as paused while this menu object is active.
        level.Menu = Ui<Image>("Pause Menu", canvas).gameObject;
        level.Menu.SetActive(false);

        // Spawned holds the sea mines' explosion copies; enemies is the parent that EnemySpawn is
        // given.
        var spawned = new GameObject("Spawned Objects");
        var enemies = new GameObject("Enemy Objects");

        // ===Script Holder===
        var holder = new GameObject("Script Holder");
        level.UI = holder.AddComponent<InGameUI>();
        level.UI.timing = 90f;
        level.UI.scoreEffect = ScoreEffectPrefab();
        level.UI.tx_timer = timer;
        level.UI.tx_score = score;
        level.UI.shiled_image = shieldIcon;
        level.UI.shiled_slider = shieldBar;
        level.Spawner = holder.AddComponent<EnemySpawn>();
        level.Spawner.mainEnemyObjectHolder = enemies.transform;
        level.Spawner.myCamera = level.Camera;
        // Two continual groups and two wave groups; Group shows how each row maps onto
        // SpawnObjectDetail.
        level.Spawner.spawn = new[]
        {
            Group(SpawnType.submarine, Submarine1Prefab(), 60f, 2400f, true, 1, 2, 0f),
            Group(SpawnType.submarine2, Submarine2Prefab(), 300f, 2400f, false, 2, 0, 8f),
            Group(SpawnType.helicopter, Helicopter1Prefab(), 700f, 2400f, true, 1, 1, 0f),
            Group(SpawnType.jet, Helicopter2Prefab(), 1000f, 2400f, false, 3, 0, 12f),
        };
        holder.AddComponent<SpawnMiniBoss>().miniBoss = MiniBossPrefab();
        var mainBoss = holder.AddComponent<SpawnMainBoss>();
        mainBoss.bossSpawn = RisingBossPrefab();
        mainBoss.bossPrefab = MainBossPrefab();
        mainBoss.ui_bossProfile = profile;
        mainBoss.ui_whitePage = whitePage;
        mainBoss.ui_bossHealth = level.BossHealth;
        mainBoss.ui_bossHealth_transparent = bossHealthTrail;
        mainBoss.water = waterRenderer;
        // PauseMenu and ButtonActions hold each other, and Run's resume and quit words call
        // ButtonActions directly, outside any frame.
        level.Pause = holder.AddComponent<PauseMenu>();
        level.Actions = holder.AddComponent<ButtonActions>();
        level.Pause.menu = level.Menu;
        level.Pause.cameraScript = level.Camera;
        level.Pause.playerScript = level.Player;
        level.Pause.buttonScript = level.Actions;
        level.Actions.myPauseMenu = level.Pause;

        // ===Hazards along the route===
        var hazards = new GameObject("Hazards");
        // Hazards stand at x 300, 500, 800, 1100 and 1500 under one Hazards root at the origin.
        level.Turret1 = Turret1At(hazards, 300f);
        level.Turret2 = Turret2At(hazards, 500f);
        level.IceShooter = IceShooterAt(hazards, 800f);
        level.SeaMines = SeaMinesAt(hazards, 1100f, spawned);
        level.IceBerg = IceBergAt(hazards, 1500f);
        var seaLevel = Child("Sea Level", hazards);
        // From -60 to 3300 in steps of 5 gives 673 spheres of radius 3 at y 22.5; their centres
        // are 5 apart, less than the width of 6, so neighbours overlap into one band.
        for (float x = -60f; x <= 3300f; x += 5f)
        {
            var part = Child("Sea Level", seaLevel, x, 22.5f);
            part.AddComponent<SphereCollider>().radius = 3f;
            part.AddComponent<SeaLevel>();
        }
        // Wide spheres whose tops make an almost flat floor at y -42.
        var seaFloor = Child("Sea Floor", hazards);
        // From -100 to 3300 in steps of 100 gives 35 spheres. Midway between two centres, 50 from
        // each, a surface of radius 2000 sits about 0.63 below its top, so the floor dips less
        // than a unit.
        for (float x = -100f; x <= 3300f; x += 100f)
        {
            var part = Child("Sea Floor", seaFloor, x, -2042f);
            part.layer = LayerMask.NameToLayer("Ground");
            // Unit sets the enemy defaults, and the next three lines turn some of them off for the
            // floor; its seaFloor type also keeps it out of Screen's enemy count.
            EnemyData floor = Unit<EnemyData>(part, SpecifiedTypeA.seaFloor, 1f, 0f, 2000f);
            floor.isOffensive = false;
            floor.flashOn = false;
            floor.deathParticle = new DeathParticle[0];
        }

        // Inactive objects such as the shield are skipped when waking, so ShieldPretection is not
        // woken here.
        Engine.SceneBuilt();
        return level;
    }

    // ===Running===

    public bool Ended => Engine.SceneRequested != null || Engine.QuitRequested;

    /// <summary>Holds the inputs for the given frames; resume and quit click the pause menu's buttons first.</summary>
    public void Run(int frames, params string[] inputs)
    {
        // Every word is checked before anything changes, so a line with one unknown word throws
        // and leaves the inputs of the last call in place.
        string unknown = inputs.FirstOrDefault(i => Array.IndexOf(Inputs, i) < 0);
        if (unknown != null) throw new ArgumentException("unknown input: " + unknown);
        // Held input is not kept between calls; each call holds only its own words. A button held
        // in two calls in a row is not pressed anew in the second, because ButtonDown compares
        // with the previous frame.
        Engine.Axes.Clear();
        Engine.Buttons.Clear();
        Engine.Keys.Clear();
        foreach (string input in inputs)
            switch (input)
            {
                // Both words of an axis write the same key, so the later one wins: "left right"
                // holds Horizontal at 1.
                case "left": Engine.Axes["Horizontal"] = -1f; break;
                case "right": Engine.Axes["Horizontal"] = 1f; break;
                case "up": Engine.Axes["Vertical"] = 1f; break;
                case "down": Engine.Axes["Vertical"] = -1f; break;
                case "fire1": Engine.Buttons.Add("Fire1"); break;
                case "fire2": Engine.Buttons.Add("Fire2"); break;
                case "cancel": Engine.Buttons.Add("Cancel"); break;
                case "escape": Engine.Keys.Add(KeyCode.Escape); break;
                case "r": Engine.Keys.Add(KeyCode.R); break;
                // These two act at once, before any frame, so they take effect even with a count
                // of 0.
                case "resume": Actions.ResumeButtonClick(); break;
                case "quit": Actions.QuitGame(); break;
            }
        // Stops early when Ended turns true, so fewer frames than asked may run.
        for (int i = 0; i < frames && !Ended; i++)
            Engine.Frame();
    }

    /// <summary>One line of what the screen shows.</summary>
    public string Screen()
    {
        Vector3 p = Player.transform.position;
        int lives = Player.lifeIcon.Count(icon => icon.enabled);
        // Counts live units only. Weapons have a typeB other than none, the ice cube has typeA
        // none, and the sea floor is excluded by type, so turrets, mines, bosses and spawned
        // enemies remain.
        int alive = UnityEngine.Object.FindObjectsOfType<EnemyData>().Count(e => e.health > 0f &&
            e.ut_typeB == SpecifiedTypeB.none && e.ut_typeA != SpecifiedTypeA.none && e.ut_typeA != SpecifiedTypeA.seaFloor);
        string line = $"frame {Engine.FrameCount}  time {UI.tx_timer.text}  score {UI.tx_score.text}  lives {lives}" +
            $"  shield {UI.shiled_slider.value:F2}  player ({p.x:F1}, {p.y:F1})  camera {Camera.currentX:F1}  enemies {alive}";
        if (ContinueText.text != "") line += $"  \"{ContinueText.text}\"";
        if (Menu.activeSelf) line += "  paused";
        // The boss health appears in the line only while its slider object is active.
        if (BossHealth != null && BossHealth.gameObject.activeSelf) line += $"  boss {BossHealth.value:F0}";
        return line;
    }

    // ===Building blocks===

    static GameObject Child(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>
    /// Makes a RectTransform object under the parent without setting its position; a T the object
    /// already has is returned, otherwise T is added.
    /// </summary>
    static T Ui<T>(string name, GameObject parent) where T : Component, new()
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.parent = parent.transform;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Scale is uniform: a scale of 5 gives (5, 5, 5).
    /// </summary>
    static DeathParticle Particle(string name, float speed, float scale) =>
        new DeathParticle { name = name, speed = speed, particleScale = Vector3.one * scale };

    /// <summary>An enemy unit: tagged, hit by a sphere, flashing red, tracking the player and burning on death.</summary>
    static T Unit<T>(GameObject go, SpecifiedTypeA type, float health, float speed, float radius) where T : EnemyData, new()
    {
        go.tag = "Enemy";
        go.AddComponent<Renderer>();
        go.AddComponent<SphereCollider>().radius = radius;
        // The fields below are defaults that callers override after the return, as the sea floor,
        // ice cube and mines do.
        T unit = go.AddComponent<T>();
        unit.ut_owner = OwningPlayer.AI;
        unit.ut_typeA = type;
        unit.health = health;
        unit.movementSpeed = speed;
        unit.counteractMissle = true;
        unit.flashOn = true;
        unit.flashColor = Color.red;
        unit.isOffensive = true;
        unit.deathParticle = new[] { Particle("fire01", 1f, 5f) };
        return unit;
    }

    /// <summary>
    /// Serves both the weapon assets and the jet's built-in missile. With body set, a Rigidbody
    /// without gravity is added; every such weapon has health 1, a sphere of radius 0.75 and a
    /// smoke death particle.
    /// </summary>
    static EnemyWeapon EnemyWeaponOn(GameObject go, SpecifiedTypeB type, float speed, bool body)
    {
        go.tag = "Enemy";
        if (body) go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<Renderer>();
        go.AddComponent<AudioSource>().Play();
        go.AddComponent<SphereCollider>().radius = 0.75f;
        var weapon = go.AddComponent<EnemyWeapon>();
        weapon.ut_owner = OwningPlayer.AI;
        weapon.ut_class = UnitClass.weapon;
        weapon.ut_typeB = type;
        weapon.health = 1f;
        weapon.movementSpeed = speed;
        weapon.deathParticle = new[] { Particle("smoke01", 2f, 2f) };
        return weapon;
    }

    static EnemyWeapon EnemyWeaponAsset(string name, SpecifiedTypeB type, float speed, bool body)
    {
        EnemyWeapon weapon = EnemyWeaponOn(new GameObject(name), type, speed, body);
        Engine.AddResource("Weapons/" + name, Engine.Asset(weapon.gameObject));
        return weapon;
    }

    /// <summary>
    /// Player shots get no tag, renderer or health; they share the PlayerObject layer with the
    /// player and differ by moveType and typeB.
    /// </summary>
    static void PlayerWeapon(string name, PlayerMissleType type, SpecifiedTypeB typeB, bool gravity)
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer("PlayerObject") };
        go.AddComponent<Rigidbody>().useGravity = gravity;
        go.AddComponent<SphereCollider>().radius = 0.5f;
        var missle = go.AddComponent<MissleMovement>();
        missle.moveType = type;
        missle.ut_owner = OwningPlayer.player;
        missle.ut_class = UnitClass.weapon;
        missle.ut_typeB = typeB;
        // Only the plain Upward shot gets a bubbles particle child; Upward2 does not.
        if (type == PlayerMissleType.Upward) Child("Bubbles", go).AddComponent<ParticleSystem>();
        Engine.AddResource("Weapons/" + name, Engine.Asset(go));
    }

    /// <summary>
    /// A continual group fills quantityAtOnce and leaves the wave fields off; otherwise the amount
    /// goes to quantityAtWave. For the submarine2 row, continual false and amount 2 give spawnWave
    /// true, quantityAtWave 2, quantityAtOnce 0 and spawnCooldown 8, with spawnPoint (300, 2400).
    /// </summary>
    static SpawnObjectDetail Group(SpawnType type, GameObject reference, float from, float to, bool continual, int amount, int maximum, float cooldown) =>
        new SpawnObjectDetail
        {
            spawnType = type, reference = reference, spawnPoint = new[] { new Vector2(from, to) },
            spawnContinually = continual, quantityAtOnce = continual ? amount : 0, maximumAmount = maximum,
            spawnWave = !continual, quantityAtWave = continual ? 0 : amount, spawnCooldown = cooldown,
        };

    // ===Prefabs===

    static GameObject PlayerIcePrefab()
    {
        var ice = new GameObject("Player Ice");
        // Seven pieces on a circle of radius 1.5, 0.9 radians apart: piece 0 at (1.5, 0), piece 1
        // near (0.93, 1.17). The last piece is at 5.4 radians, so the spacing does not close the
        // ring evenly. Their renderers start disabled.
        for (int i = 0; i < 7; i++)
            Child("Ice " + i, ice, Mathf.Cos(i * 0.9f) * 1.5f, Mathf.Sin(i * 0.9f) * 1.5f).AddComponent<Renderer>().enabled = false;
        return Engine.Asset(ice);
    }

    static GameObject ScoreEffectPrefab()
    {
        var effect = new GameObject("Score Effect", typeof(RectTransform));
        effect.AddComponent<Text>().fontSize = 40;
        effect.AddComponent<ScoreAnimation>();
        return Engine.Asset(effect);
    }

    static GameObject Submarine1Prefab()
    {
        var go = new GameObject("Submarine1");
        go.AddComponent<Rigidbody>().useGravity = false;
        // Health 3, speed 8 and a sphere of radius 2, the same as Submarine2 apart from the
        // cooldowns.
        Submarine1 sub = Unit<Submarine1>(go, SpecifiedTypeA.submarine1, 3f, 8f, 2f);
        sub.cooldown_missle = 3f;
        sub.cooldown_height = 1f;
        return Engine.Asset(go);
    }

    static GameObject Submarine2Prefab()
    {
        var go = new GameObject("Submarine2");
        go.AddComponent<Rigidbody>().useGravity = false;
        Unit<Submarine2>(go, SpecifiedTypeA.submarine2, 3f, 8f, 2f).cooldown_missle = 2f;
        return Engine.Asset(go);
    }

    static GameObject Helicopter1Prefab()
    {
        var go = new GameObject("Helicopter1");
        var frame = Child("Body", go);
        Child("Tail", frame);
        Child("Propeller", frame, 0f, 1.5f);
        // The NavMeshAgent starts disabled; Body, holding Tail and the Propeller 1.5 up, is the
        // root's first child.
        go.AddComponent<NavMeshAgent>().enabled = false;
        Helicopter1 heli = Unit<Helicopter1>(go, SpecifiedTypeA.airForce1, 4f, 12f, 2.5f);
        heli.ut_class = UnitClass.air;
        heli.usingNavMesh = true;
        heli.heightAdjust = -20f;
        heli.bombGap = 2f;
        return Engine.Asset(go);
    }

    static GameObject Helicopter2Prefab()
    {
        var go = new GameObject("Helicopter2");
        Child("Body", go).AddComponent<Renderer>();
        // The jet carries its missile as a child EnemyWeapon with no Rigidbody that starts
        // disabled, so no Update runs on it, since RunningScripts skips disabled scripts.
        EnemyWeaponOn(Child("Missile", go, 0f, -1.5f), SpecifiedTypeB.weapon_airForce2, 50f, false).enabled = false;
        Helicopter2 jet = Unit<Helicopter2>(go, SpecifiedTypeA.airForce2, 2f, 15f, 2f);
        jet.ut_class = UnitClass.air;
        jet.bombReady = 1f;
        return Engine.Asset(go);
    }

    static Turret1 Turret1At(GameObject hazards, float x)
    {
        // A y of -38 puts the turret 4 above the sea floor's top at -42.
        var go = Child("Turret1", hazards, x, -38f);
        var gun = Child("Gun", Child("Mount", go));
        gun.AddComponent<Renderer>();
        Child("Aim", gun);
        // The barrel points at 170 degrees, which the turret's +190 turn brings onto the player.
        Child("Fire", gun, -1.97f, 0.35f);
        Turret1 turret = Unit<Turret1>(go, SpecifiedTypeA.turret1, 5f, 0f, 2.5f);
        turret.cooldown_turn = 1f;
        turret.cooldown_bullet = 1f;
        return turret;
    }

    static Turret2 Turret2At(GameObject hazards, float x)
    {
        // A z of 2 sets this turret 2 off the z 0 plane where the other hazards stand.
        var go = Child("Turret2", hazards, x, -38f, 2f);
        Child("Fire Point", Child("Gun", go), 0f, 2f);
        Turret2 turret = Unit<Turret2>(go, SpecifiedTypeA.turret2, 5f, 0f, 3f);
        turret.cooldown_bullet = 1f;
        return turret;
    }

    static IceShooter IceShooterAt(GameObject hazards, float x)
    {
        var go = Child("IceShooter", hazards, x, 10f);
        // Facing down, so its beam runs to the sea floor.
        go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        go.AddComponent<LineRenderer>();
        go.AddComponent<AudioSource>();
        IceShooter shooter = Unit<IceShooter>(go, SpecifiedTypeA.iceShooter, 3f, 0f, 2f);
        shooter.cooldown_iceBeam = 3f;
        shooter.iceCubeHealth = 1f;
        // The cube prefab is a Unit with typeA none and a weapon typeB, so Screen never counts its
        // copies as enemies; it is made an asset here, out of the scene.
        var cube = new GameObject("Ice Cube");
        EnemyData ice = Unit<EnemyData>(cube, SpecifiedTypeA.none, 1f, 0f, 0.4f);
        ice.ut_class = UnitClass.weapon;
        ice.ut_typeB = SpecifiedTypeB.weapon_iceShooter;
        ice.isOffensive = false;
        ice.deathParticle = new[] { Particle("smoke01", 2f, 2f) };
        shooter.iceCubePrefab = Engine.Asset(cube);
        return shooter;
    }

    static SeaMineExplode SeaMinesAt(GameObject hazards, float x, GameObject spawned)
    {
        var group = Child("Sea Mines", hazards, x, -15f);
        var mines = new Transform[4];
        for (int i = 0; i < mines.Length; i++)
        {
            // Four mines 6 apart on x at local (0, 0), (6, 8), (12, 0) and (18, 8), so with the
            // group at y -15 they alternate between y -15 and -7.
            var mine = Child("Sea Mine " + i, group, i * 6f, i % 2 == 0 ? 0f : 8f);
            Unit<EnemyData>(mine, SpecifiedTypeA.seaMine, 1f, 0f, 1.5f).isOffensive = false;
            mines[i] = mine.transform;
        }
        var explode = group.AddComponent<SeaMineExplode>();
        explode.explodeEffect = (GameObject)Resources.Load("Weapons/wp_seamine");
        explode.explodeEffectHolder = spawned;
        // Only mines 0 and 3 get an ExplodeTime, each with a miniMineAmount of 6.
        explode.explodeTimes = new[]
        {
            new ExplodeTime { explodeObject = mines[0], miniMineAmount = 6 },
            new ExplodeTime { explodeObject = mines[3], miniMineAmount = 6 },
        };
        return explode;
    }

    static IceBerg IceBergAt(GameObject hazards, float x)
    {
        var go = Child("IceBerg", hazards, x, 25f);
        // Children 0 to 2 fall at the health steps; the last piece stays until the end.
        for (int i = 0; i < 4; i++)
        {
            // Pieces sit at x -4.5, -1.5, 1.5 and 4.5, the first three at y 3 and the last at 0.
            // Each holds two rocks 1.5 apart, scaled to 3.
            var piece = Child("Piece " + i, go, i * 3f - 4.5f, i < 3 ? 3f : 0f);
            for (int j = 0; j < 2; j++)
            {
                var rock = Child("Rock", piece, j * 1.5f - 0.75f);
                rock.tag = "IceBerg";
                rock.transform.localScale = Vector3.one * 3f;
                rock.AddComponent<Renderer>();
                rock.AddComponent<MeshCollider>();
            }
        }
        // Not built with Unit: the root has no Enemy tag, sphere or renderer, and its only
        // colliders are the rocks' mesh colliders tagged IceBerg.
        var berg = go.AddComponent<IceBerg>();
        berg.health = 20;
        berg.isFallingPieces = true;
        berg.phase = 3;
        berg.flashColor = Color.red;
        return berg;
    }

    static GameObject MiniBossPrefab()
    {
        var go = new GameObject("MiniBoss");
        go.AddComponent<AudioSource>();
        // A chain of Laser Mount (3 up), Laser Gun, Barrel and Muzzle (3 along z); the muzzle's
        // LineRenderer starts disabled.
        var muzzle = Child("Muzzle", Child("Barrel", Child("Laser Gun", Child("Laser Mount", go, 0f, 3f))), 0f, 0f, 3f);
        muzzle.AddComponent<Light>();
        muzzle.AddComponent<LineRenderer>().enabled = false;
        muzzle.AddComponent<ParticleSystem>();
        // Blast points at x -6, -2, 2 and 6; bomb holders at x -6, 0 and 6, 3 below; ship turrets
        // at x -5 and 5, 2 up, each with a Turret Gun child.
        var blasts = Child("Blast Points", go);
        for (int i = 0; i < 4; i++)
            Child("Blast " + i, blasts, i * 4f - 6f);
        var holders = new Transform[3];
        for (int i = 0; i < holders.Length; i++)
            holders[i] = Child("Bomb Holder " + i, go, i * 6f - 6f, -3f).transform;
        var turrets = new Transform[2];
        for (int i = 0; i < turrets.Length; i++)
        {
            turrets[i] = Child("Ship Turret " + i, go, i * 10f - 5f, 2f).transform;
            Child("Turret Gun", turrets[i].gameObject);
        }
        // Health 40, speed 20 and a sphere of radius 6; bombHolders and shipTurrets get the
        // transforms the loops above made.
        MiniBoss boss = Unit<MiniBoss>(go, SpecifiedTypeA.miniBoss, 40f, 20f, 6f);
        boss.MoveForwardDistance = 80f;
        boss.cooldown_bombDrop = 1f;
        boss.cooldown_turretMissle = 1f;
        boss.bombHolders = holders;
        boss.shipTurrets = turrets;
        return Engine.Asset(go);
    }

    static GameObject RisingBossPrefab()
    {
        var go = new GameObject("Rising Boss");
        Child("Model", go).AddComponent<Renderer>();
        return Engine.Asset(go);
    }

    static GameObject MainBossPrefab()
    {
        var go = new GameObject("Main Boss");
        var model = Child("Model", go);
        var guns = Child("Missile Guns", model);
        for (int g = 0; g < 2; g++)
        {
            // Top Gun at y 1 and Bottom Gun at y -1, both at x -2, each with a Holes child whose
            // three holes are spread 0.3 apart on z.
            var holes = Child("Holes", Child(g == 0 ? "Top Gun" : "Bottom Gun", guns, -2f, g == 0 ? 1f : -1f));
            // In the firing pose (Euler 270, -90, 0) local y points along world x and local z along
            // world y, so the holes stand ahead of the gun in the player's plane.
            for (int i = 0; i < 3; i++)
                Child("Hole", holes, 0f, -1f, (i - 1) * 0.3f).AddComponent<Renderer>();
        }
        var gatling = Child("Gatling", model);
        for (int g = 0; g < 2; g++)
            Child("Hole", Child("Barrel", Child("Gatling Gun", gatling, -2f, g * 0.5f)), -1f).AddComponent<Renderer>();
        Child("Volcano", model, 0f, 2f).AddComponent<Renderer>();
        var blasts = Child("Blast Points", go);
        for (int i = 0; i < 4; i++)
            Child("Blast " + i, blasts, i - 1.5f, i % 2);
        MainBoss boss = Unit<MainBoss>(go, SpecifiedTypeA.mainBoss, 60f, 0f, 2f);
        // Woken by SpawnMainBoss once it has risen.
        boss.enabled = false;
        // The sphere that Unit added is switched off along with the script.
        go.GetComponent<SphereCollider>().enabled = false;
        return Engine.Asset(go);
    }
}
