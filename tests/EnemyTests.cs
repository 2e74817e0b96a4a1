/*
 * Checks each enemy kind, the spawner, the hazards, the water and the weapon patterns by running
 * the level from teleported player positions. Spawned and Fired wrap RunUntil: they return the
 * first object of a type or the first clone of a prefab, and Fired also passes inputs on to the
 * run. Tests then count clones and read positions, velocities and rotations. Some call TakeDamage
 * or weapon methods directly, and some teleport the player again inside the polled condition so it
 * keeps its place while frames run.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The enemies' jobs: spawning, each kind of enemy, the hazards, the water and the weapons.</summary>
public class EnemyTests : LevelTest
{
    /// <summary>
    /// The condition reassigns found on every polled frame, so the result is what the last poll
    /// saw, and it is null if that poll found none.
    /// </summary>
    T Spawned<T>(int most = 200) where T : UnityEngine.Object
    {
        T found = null;
        RunUntil(() => (found = All<T>().FirstOrDefault()) != null, most);
        return found;
    }

    /// <summary>
    /// Works as Spawned does, but for clones of a prefab, and it passes inputs to RunUntil.
    /// </summary>
    GameObject Fired(string prefab, int most, params string[] inputs)
    {
        GameObject found = null;
        RunUntil(() => (found = Clones(prefab).FirstOrDefault()) != null, most, inputs);
        return found;
    }

    [Fact]
    public void GroupsSpawnInWavesOrUpToTheirMaximumInsideTheirStageRanges()
    {
        level.Run(150);
        // With the player at the start, 150 frames spawn nothing into the first group's holder.
        Assert.Equal(0, level.Spawner.spawn[0].spawnHoder.childCount);

        Teleport(300f, 0f);
        Spawned<Submarine2>();
        Submarine2[] wave = All<Submarine2>();
        // Teleporting to x 300 spawns a wave of two Submarine2, at heights -5 and 20, and one
        // Submarine1, all at x 360. 300 frames later the group still holds only 2 children.
        Assert.Equal(new[] { -5f, 20f }, wave.Select(s => s.transform.position.y).OrderBy(y => y));
        Assert.All(wave, s => Assert.Equal(360f, s.transform.position.x, 0));
        Assert.Equal(360f, All<Submarine1>().Single().transform.position.x, 0);

        level.Run(300);
        Assert.Equal(2, level.Spawner.spawn[0].spawnHoder.childCount);
        Assert.Equal(2, All<Submarine2>().Length);
    }

    [Fact]
    public void SpawnSettingsKeepOneModeAndAMaximumOfAtLeastOneBatch()
    {
        SpawnObjectDetail subs = level.Spawner.spawn[0], jets = level.Spawner.spawn[3];
        // A batch of 3 raises the maximum to 3. Setting one mode flag clears the other by the next
        // frame.
        subs.quantityAtOnce = 3;
        level.Run(1);
        Assert.Equal(3, subs.maximumAmount);
        Assert.Equal(1, subs.spawnTypeIndex);
        Assert.Equal(2, jets.spawnTypeIndex);

        subs.spawnWave = true;
        jets.spawnContinually = true;
        level.Run(1);
        Assert.True(subs.spawnWave && !subs.spawnContinually);
        Assert.True(jets.spawnContinually && !jets.spawnWave);
    }

    [Fact]
    public void Submarine1GlidesToThePlayersHeightFiresItsTorpedoAndLeaves()
    {
        Teleport(100f, 0f);
        Submarine1 sub = Spawned<Submarine1>();
        // gap is the submarine's starting distance from the player's height of 0. By the time it
        // fires, that distance must be smaller than gap and under 2.1.
        float gap = Math.Abs(sub.transform.position.y);
        GameObject torpedo = Fired("wp_submarine1", 800);
        Assert.True(Math.Abs(sub.transform.position.y) < Math.Min(gap, 2.1f));
        Assert.InRange(sub.transform.position.x - Player.transform.position.x, 40f, 45f);
        level.Run(1);
        Assert.Equal(-20f, torpedo.GetComponent<Rigidbody>().velocity.x);

        // The first submarine to go unharmed goes past the camera's left edge.
        var seen = new System.Collections.Generic.Dictionary<Submarine1, float>();
        Submarine1 gone = null;
        RunUntil(() =>
        {
            // s == null picks a submarine that compares equal to null yet still has health above
            // 0, meaning one removed without being killed. The is not null test checks the
            // reference itself, which ignores any overloaded ==. Its last recorded x must lie at
            // least 4.8 left of minX.
            gone = seen.Keys.FirstOrDefault(s => s == null && s.health > 0f);
            foreach (Submarine1 s in All<Submarine1>()) seen[s] = s.transform.position.x;
            return gone is not null;
        }, 2000);
        Assert.True(seen[gone] <= level.Camera.minX - 4.8f);
    }

    [Fact]
    public void Submarine2FiresUpAtThePlayerAboveAndTurnsBackAtTheCamerasEdge()
    {
        // The player hovers above the submarine's lane, alive or not.
        Teleport(300f, 1f);
        Spawned<Submarine2>();
        // Of the two subs, the lower one, below y 0, is in the lane under the player.
        Submarine2 sub = All<Submarine2>().Single(s => s.transform.position.y < 0f);
        RunUntil(() => { Teleport(300f, 1f); return Clones("wp_submarine2").Any(); }, 800);
        GameObject shot = Clones("wp_submarine2").Single();
        level.Run(1);
        Assert.Equal(new Vector3(0f, 15f, 0f), shot.GetComponent<Rigidbody>().velocity);
        Assert.InRange(sub.transform.position.x - Player.transform.position.x, -3f, 3f);

        float lastX = sub.transform.position.x;
        // The loop ends on the first frame the sub's x grows, so lastX is where it turned, and
        // that point must be within 4 right of minX.
        RunUntil(() => { Teleport(300f, 1f); float x = sub.transform.position.x, was = lastX; lastX = x; return x > was; }, 800);
        Assert.InRange(lastX, level.Camera.minX, level.Camera.minX + 4f);
    }

    [Fact]
    public void Helicopter1ClimbsChasesThePlayerAndDropsBurningBombs()
    {
        Teleport(700f, 0f);
        Helicopter1 heli = Spawned<Helicopter1>();
        // The helicopter spawns at height 60 and is at 40 thirty frames later.
        Assert.Equal(60f, heli.transform.position.y, 3);
        level.Run(30);
        Assert.Equal(40f, heli.transform.position.y, 3);
        // The way from x 0 to its spawn is not travel, so the climb's end drops no bomb.
        Assert.Empty(Clones("wp_air force1"));

        GameObject bomb = Fired("wp_air force1", 300);
        Assert.NotNull(bomb.GetComponentInChildren<ParticleSystem>());
        level.Run(1);
        // The bomb carries a ParticleSystem and falls straight down at 10 units a second once
        // released.
        Assert.Equal(new Vector3(0f, -10f, 0f), bomb.GetComponent<Rigidbody>().velocity);
        level.Run(200);
        Assert.InRange(heli.transform.position.x - Player.transform.position.x, -12f, 12f);
    }

    [Fact]
    public void Helicopter2BobsReleasesItsMissileAndGoesQuietlyPastTheEdge()
    {
        Teleport(1000f, 0f);
        Helicopter2 jet = Spawned<Helicopter2>();
        Transform missile = jet.transform.GetChild(1);
        level.Run(55);
        // By frame 55 the jet has pitched, and its second child, the missile, has moved under
        // Spawned Objects.
        Assert.NotEqual(0f, jet.transform.rotation.eulerAngles.x);
        Assert.Equal("Spawned Objects", missile.parent.name);

        level.Run(30);
        float speed = Math.Abs(missile.GetComponent<Rigidbody>().velocity.x);
        level.Run(5);
        // After five more frames the missile is faster than before.
        Assert.True(Math.Abs(missile.GetComponent<Rigidbody>().velocity.x) > speed);

        // At twice the frame rate the jet moves and its missile speeds up as much per second.
        float[] Steps(int frames, float seconds)
        {
            float x = jet.transform.position.x, v = missile.GetComponent<Rigidbody>().velocity.x;
            for (int i = 0; i < frames; i++) Engine.Frame(seconds);
            return new[] { jet.transform.position.x - x, missile.GetComponent<Rigidbody>().velocity.x - v };
        }
        // Both runs cover 0.1 seconds, 5 frames of 0.02 and then 10 of 0.01, one after the other.
        // If the moves and speed gains match to 3 places, the rates are per second, not per frame.
        float[] whole = Steps(5, 0.02f);
        float[] halves = Steps(10, 0.01f);
        Assert.Equal(whole[0], halves[0], 3);
        Assert.Equal(whole[1], halves[1], 3);

        string score = level.UI.tx_score.text;
        // score is refreshed on every polled frame, up to the one where the jet's first child goes
        // inactive, so an unchanged score shows the exit paid nothing.
        RunUntil(() => { score = level.UI.tx_score.text; return !jet.transform.GetChild(0).gameObject.activeSelf; }, 1500);
        float x = jet.transform.position.x;
        Assert.True(x >= level.Camera.maxX + 30f || x <= level.Camera.minX - 30f);
        Assert.Equal(score, level.UI.tx_score.text);
        Assert.DoesNotContain(Clones("fire01"), f => Math.Abs(f.transform.position.x - x) < 5f);
        RunUntil(() => jet == null, 160);
    }

    [Fact]
    public void Turret1RisesTurnsToThePlayerAndFiresVolleysOfThree()
    {
        // With no player near, 30 frames leave the gun at its lowered height.
        Transform gun = level.Turret1.transform.GetChild(0).GetChild(0);
        float down = gun.position.y;
        level.Run(30);
        Assert.Equal(down, gun.position.y);

        // A player right of the turret is outside its turn, and its gun, already at 0, fires nothing.
        Teleport(320f, -30f);
        level.Run(150);
        Assert.Equal(-33.5f, gun.position.y, 3);
        Assert.Empty(Clones("wp_turret1"));

        // Moved to x 280, the player is inside the turn. The gun holds its raised height, and
        // within 300 frames three shots are out.
        Teleport(280f, -20f);
        level.Run(30);
        Assert.Equal(-33.5f, gun.position.y, 3);

        RunUntil(() => Clones("wp_turret1").Length == 3, 300);
        // The volley leaves the gun turned to 328 degrees, and the first shot flies up and left at
        // speed 80.
        Assert.Equal(328f, gun.rotation.eulerAngles.z, 0);
        Vector3 v = Clones("wp_turret1")[0].GetComponent<Rigidbody>().velocity;
        Assert.True(v.x < 0f && v.y > 0f);
        Assert.Equal(80f, Mathf.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z), 2);
    }

    [Fact]
    public void Turret2TurnsAndLobsTwoBombsTowardThePlayer()
    {
        // Sixty frames with the player far away fire no bombs.
        level.Run(60);
        Assert.Empty(Clones("wp_turret2"));

        Teleport(480f, -20f);
        Transform gun = level.Turret2.transform.GetChild(0);
        level.Run(31);
        // 31 frames after the player arrives at x 480, the gun faces y 270.
        Assert.Equal(270f, gun.rotation.eulerAngles.y, 1);

        GameObject bomb = Fired("wp_turret2", 20);
        Vector3 start = bomb.transform.position;
        level.Run(15);
        Vector3 rising = bomb.transform.position;
        // The bomb rises while moving left and toward negative z. The sum of its collider's centre
        // z and its position z must stay between -0.06 and 0.
        Assert.True(rising.x < start.x && rising.y > start.y && rising.z < start.z);
        Assert.InRange(bomb.GetComponent<SphereCollider>().center.z + rising.z, -0.06f, 0f);
        RunUntil(() => Clones("wp_turret2").Length == 2, 25);
        level.Run(40);
        // Forty frames after the second bomb, the first is either gone or lower than its rising
        // point.
        Assert.True(bomb == null || bomb.transform.position.y < rising.y);
    }

    [Fact]
    public void TheIceBeamFreezesThePlayerAndBreakingACubeFreesTheIceAndRearmsTheShooter()
    {
        level.Run(60);
        Assert.Empty(Clones("Ice Cube"));

        Teleport(800f, 0f);
        IceShooter shooter = level.IceShooter;
        // Freezing turns off the player's capsule and the shooter's own sphere collider, and the
        // first cube sits at y -42.
        RunUntil(() => Player.isFrozen, 200);
        Assert.False(Player.GetComponent<CapsuleCollider>().enabled);
        Transform cubes = shooter.transform.GetChild(0);
        Assert.Equal(-42f, cubes.GetChild(0).position.y, 0);
        Assert.False(shooter.GetComponent<SphereCollider>().enabled);

        // Holding up frees the player in under 50 frames, and every piece of the player's ice then
        // has some velocity.
        int frames = RunUntil(() => !Player.isFrozen, 200, "up");
        Assert.True(frames < 50);
        Assert.All(Clones("Player Ice").Single().GetComponentsInChildren<Rigidbody>(), r => Assert.NotEqual(Vector3.zero, r.velocity));

        // Freed from the ice, the player touches a cube and breaks it.
        RunUntil(() => shooter.hC.cd[0] < 100f, 5);
        Assert.True(Player.isDead);
        Assert.True(shooter.GetComponent<SphereCollider>().enabled);
        Assert.Equal(shooter.cooldown_iceBeam, shooter.hC.cd[0], 1);
        // Every cube still left has its collider off and a Rigidbody.
        Transform[] left = Enumerable.Range(0, cubes.childCount).Select(i => cubes.GetChild(i)).ToArray();
        Assert.All(left, c => Assert.False(c.GetComponent<SphereCollider>().enabled));
        Assert.All(left, c => Assert.NotNull(c.GetComponent<Rigidbody>()));
    }

    [Fact]
    public void KillingOneSeaMineSetsOffTheGroupAndItsFragments()
    {
        Teleport(1080f, -15f);
        // Firing at the group from x 1080 until it is destroyed gives 12 fragments moving at speed
        // 15 in the x-y plane, a +150 pop-up and 4 fires. 151 frames later no fragment remains.
        RunUntil(() => level.SeaMines == null, 200, "fire1");
        GameObject[] fragments = Clones("wp_seamine");
        Assert.Equal(12, fragments.Length);
        Vector3 v = fragments[0].GetComponent<Rigidbody>().velocity;
        Assert.Equal(15f, Mathf.Sqrt(v.x * v.x + v.y * v.y), 3);
        Assert.Contains(All<UnityEngine.UI.Text>(), t => t.text == "+150");
        Assert.Equal(4, Clones("fire01").Length);
        level.Run(151);
        Assert.Empty(Clones("wp_seamine"));
    }

    [Fact]
    public void TheIcebergScoresEachHitDropsPiecesAtItsHealthStepsAndFloatsAway()
    {
        Teleport(1480f, 25f);
        IceBerg berg = level.IceBerg;
        // Children 0 to 3 are the berg's pieces, and the rock inside the last one is the part that
        // flashes red and floats.
        Transform[] pieces = Enumerable.Range(0, 4).Select(i => berg.transform.GetChild(i)).ToArray();
        Transform rock = pieces[3].GetChild(0);
        // One hit takes health to 19 and turns the rock red. 10 frames later the score shows 20.
        RunUntil(() => berg.health == 19, 100, "fire1");
        Assert.Equal(Color.red, rock.GetComponent<Renderer>().material.color);
        level.Run(10);
        Assert.Equal("20", level.UI.tx_score.text);

        // At 15 health the first piece has dropped to Spawned Objects with its mesh collider off
        // and a Rigidbody, while the second piece still hangs on the berg.
        RunUntil(() => berg.health == 15, 300, "fire1");
        Assert.Equal("Spawned Objects", pieces[0].parent.name);
        Assert.Equal(berg.transform, pieces[1].parent);
        Assert.False(pieces[0].GetChild(0).GetComponent<MeshCollider>().enabled);
        Assert.NotNull(pieces[0].GetChild(0).GetComponent<Rigidbody>());

        // The rest of the hits, one after each flash.
        while (berg.health > 0)
        {
            berg.TakeDamage(1);
            level.Run(11);
        }
        // With health at zero or below, the first three pieces have left the berg. The rock floats
        // free near y 22.5 and is destroyed 251 frames later.
        Assert.All(pieces.Take(3), p => Assert.NotEqual(berg.transform, p.parent));
        Assert.InRange(rock.position.y, 22.2f, 22.8f);
        Assert.NotEqual(pieces[3], rock.parent);
        level.Run(251);
        Assert.True(rock == null);
    }

    [Fact]
    public void DamageThatSkipsAPiecesHealthStillDropsItAndDamagePastZeroBreaksTheBerg()
    {
        IceBerg berg = level.IceBerg;
        Transform[] pieces = Enumerable.Range(0, 4).Select(i => berg.transform.GetChild(i)).ToArray();
        Transform rock = pieces[3].GetChild(0);
        level.Run(1);
        // Health runs 20, 14, 10, 3 and then -2. Each large hit drops every piece whose step it
        // passes, and the last hit leaves health below zero rather than at zero.
        berg.TakeDamage(6);
        level.Run(20);
        Assert.Equal("Spawned Objects", pieces[0].parent.name);
        berg.TakeDamage(4);
        level.Run(20);
        berg.TakeDamage(7);
        level.Run(20);
        Assert.All(pieces.Take(3), p => Assert.NotEqual(berg.transform, p.parent));

        berg.TakeDamage(5);
        Assert.Equal(-2, berg.health);
        Assert.InRange(rock.position.y, 22.2f, 22.8f);
    }

    [Fact]
    public void ThePlayersBombsAndTheListedWeaponsSplashAtTheWater()
    {
        Teleport(40f, 30f);
        // A player bomb dropped from y 30 splashes at y 22.5.
        level.Run(1, "fire2");
        MissleMovement bomb = All<MissleMovement>().Single(m => m.moveType == PlayerMissleType.Down);
        RunUntil(() => bomb == null, 100);
        Assert.Equal(22.5f, Clones("water splash01").Single().transform.position.y, 3);

        GameObject falling = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Weapons/wp_air force1"), new Vector3(60f, 35f, 0f), Quaternion.Euler(-90f, 0f, 0f));
        GameObject rising = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Weapons/wp_submarine2"), new Vector3(70f, 10f, 0f), Quaternion.Euler(0f, 0f, 0f));
        // The rising shot is removed. The falling bomb still exists 80 frames later, below y 19,
        // with its sound not playing.
        RunUntil(() => rising == null, 100);
        level.Run(80);
        Assert.True(falling != null);
        Assert.True(falling.transform.position.y < 19f);
        Assert.False(falling.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void WeaponPatternsFlyUntilTheFloorOrTheDepthsAndABigMineBurstsIntoFour()
    {
        var mine = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Weapons/wp_mainboss_bigmine"), new Vector3(50f, 0f, 0f), Quaternion.Euler(0f, 0f, 0f)).GetComponent<EnemyWeapon>();
        // The big mine first climbs above y 5, then bursts into four sea mines that each move
        // upward.
        mine.b2ab5_bigMine(10f, 60f, 0f, 1f);
        level.Run(10);
        Assert.True(mine.transform.position.y > 5f);
        RunUntil(() => mine == null, 300);
        GameObject[] seaMines = Clones("wp_seamine");
        Assert.Equal(4, seaMines.Length);
        Assert.All(seaMines, m => Assert.True(m.GetComponent<Rigidbody>().velocity.y > 0f));

        var bomb = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Weapons/wp_miniboss bomb"), new Vector3(80f, 0f, 0f), Quaternion.Euler(270f, 0f, 0f)).GetComponent<EnemyWeapon>();
        // The bomb keeps falling until it is removed, and it is last seen below y -40.
        bomb.b1ab1_bomb(-3f, 10f, Quaternion.Euler(260f, 270f, 0f), Quaternion.Euler(280f, 270f, 0f), 1f);
        float lastY = 0f;
        RunUntil(() => { if (bomb != null) lastY = bomb.transform.position.y; return bomb == null; }, 500);
        Assert.True(lastY < -40f);
    }
}
