/*
 * Drives the level frame by frame to check the mini boss, the main boss and the shared damage
 * rules. Each test teleports the player, advances frames with level.Run or polls a condition with
 * RunUntil under a frame limit, and then asserts on the camera, the UI texts and sliders, the
 * music and the weapon clones from Clones. Where an attack has to be watched over many frames, a
 * local flag is ORed in on each polled frame and checked after the wait.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The two bosses, and the damage rules that they and the other enemies rest on.</summary>
public class BossTests : LevelTest
{
    /// <summary>
    /// True when any Text in the scene reads exactly text, as the score pop-ups do.
    /// </summary>
    bool PopUp(string text) => All<Text>().Any(t => t.text == text);

    [Fact]
    public void TheMiniBossLocksTheCameraMovesInFiresItsLaserAndPaysOutAfterItsDeathBlasts()
    {
        Teleport(2545f, 0f);
        level.Run(1);
        MiniBoss boss = All<MiniBoss>().Single();
        Assert.Equal(2505f, level.Camera.stageLock);
        Assert.Equal(2400f, boss.transform.position.x, 3);
        level.Run(150);
        Assert.Equal(0.25f, level.Camera.cameraShaking);

        // The laser is the LineRenderer four children down, and the test treats it as firing while
        // it is enabled.
        LineRenderer laser = boss.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<LineRenderer>();
        RunUntil(() => laser.enabled, 600);
        Assert.Equal(2480f, boss.transform.position.x, 0);
        RunUntil(() => Player.isDead, 10);

        // Back with a shield near the boss, bombs drop; further off, its turrets fire missiles.
        RunUntil(() => !Player.isDead, 300);
        RunUntil(() => Clones("wp_miniboss bomb").Any(), 100);
        Teleport(2455f, 0f);
        RunUntil(() => Clones("wp_miniboss missle").Any(), 100);

        // Killed as its laser fires, the boss ends its attacks: no laser, no bomb, and no missile but a
        // turret's shot under way.
        RunUntil(() => laser.enabled, 300);
        boss.TakeDamage(Player.gameObject, 100);
        GameObject[] fired = Clones("wp_miniboss bomb").Concat(Clones("wp_miniboss missle")).ToArray();
        bool attacked = false;
        int frame = 0;
        // Shots seen in the first 36 frames after the kill count as already under way and join
        // fired. On any frame, a lit laser or any bomb or missile not in fired sets attacked. Only
        // missiles are added after the kill, so a bomb appearing after the kill always counts.
        void Watch()
        {
            GameObject[] missiles = Clones("wp_miniboss missle");
            if (++frame <= 36) fired = fired.Union(missiles).ToArray();
            attacked |= laser.enabled || Clones("wp_miniboss bomb").Concat(missiles).Except(fired).Any();
        }
        level.Run(1);
        Watch();
        // One frame after the killing blow the boss still exists and has not paid out.
        Assert.True(boss != null);
        Assert.False(PopUp("+500"));
        float before = 0f;
        RunUntil(() => { Watch(); bool paid = PopUp("+500"); if (!paid) before = Timer; return paid; }, 160);
        Assert.False(attacked);
        level.Run(1);
        // before is the timer on the last frame without the pop-up. The expected value adds 29.98
        // to before, caps it at 99, and takes 0.02 off for the frame just run: before 50 gives
        // 79.96, and before 80 gives 98.98.
        Assert.Equal(System.Math.Min(99f, before + 29.98f) - 0.02f, Timer, 2);
        Teleport(2455f, -40f);
        level.Run(30);
        Assert.True(int.Parse(level.UI.tx_score.text) >= 500);
        RunUntil(() => level.Camera.stageLock == 0f, 30);

        // The camera pans back to the player, low in the water, and following resumes without a jump.
        float y = level.Camera.transform.position.y;
        // The camera's height may change by at most 2 per frame for 30 frames, and it ends at -20.
        for (int i = 0; i < 30; i++)
        {
            level.Run(1);
            Assert.InRange(level.Camera.transform.position.y, y - 2f, y + 2f);
            y = level.Camera.transform.position.y;
        }
        Assert.True(boss == null);
        Assert.Equal(-20f, y, 3);
    }

    [Fact]
    public void TheMainBossRisesFightsWithItsHealthBarsAndItsDeathAsksForTheWinScene()
    {
        Teleport(3160f, -20f);
        level.Run(1);
        Assert.False(level.Spawner.enabled);
        level.Run(1);
        Assert.Null(GameObject.Find("Hazards"));
        AudioSource music = level.Camera.GetComponent<AudioSource>();
        level.Run(48);
        Assert.Equal(0.5f, music.volume, 2);

        RunUntil(() => level.UI.tx_timer.text == "Infinity", 100);
        Assert.Equal("boss music", music.clip.name);
        Assert.Equal(1f, music.volume);
        GameObject rising = Clones("Rising Boss").Single();
        float y = rising.transform.position.y;
        level.Run(100);
        Assert.Equal(y + 5f, rising.transform.position.y, 1);

        MainBoss boss = null;
        RunUntil(() => (boss = All<MainBoss>().SingleOrDefault(b => b.enabled)) != null, 300);
        Assert.True(level.BossHealth.gameObject.activeSelf);
        Assert.True(boss.GetComponent<SphereCollider>().enabled);
        RunUntil(() => Clones("wp_mainboss_missle").Any(), 400);
        // The salvo reaches a player held ahead of the top gun, at its height.
        Transform topGun = boss.transform.GetChild(0).GetChild(0).GetChild(0);
        Teleport(topGun.position.x - 15f, topGun.position.y);
        // The gun keeps moving, so on each polled frame the player is placed again 15 units left
        // of it, at its height.
        RunUntil(() => { Teleport(topGun.position.x - 15f, topGun.position.y); return Player.isDead; }, 40);

        boss.TakeDamage(Player.gameObject, 10);
        level.Run(1);
        Slider trail = GameObject.Find("Boss Health Trail").GetComponent<Slider>();
        // After 10 damage the bar shows the new health at once, while the trail may lag above it
        // by up to that 10.
        Assert.Equal(boss.health, level.BossHealth.value);
        Assert.InRange(trail.value, boss.health, boss.health + 10f);

        // Below 60% its volcano drops big mines, and its death ends the drops.
        boss.TakeDamage(Player.gameObject, 20);
        RunUntil(() => Clones("wp_mainboss_bigmine").Any(), 100);
        boss.TakeDamage(Player.gameObject, (int)boss.health);
        GameObject[] mines = Clones("wp_mainboss_bigmine");
        bool dropped = false;
        // dropped is ORed in on each frame until the Win scene is requested, so a mine dropped at
        // any point after the death fails the test.
        RunUntil(() => { dropped |= Clones("wp_mainboss_bigmine").Except(mines).Any(); return Engine.SceneRequested != null; }, 600);
        Assert.False(dropped);
        Assert.Equal("Win", Engine.SceneRequested);
        Image white = level.Pause.GetComponent<SpawnMainBoss>().ui_whitePage;
        Assert.Equal(new Color(0f, 0f, 0f, 1f), white.color);
        Assert.Equal(0f, music.volume);
        Assert.True(level.BossHealth == null);
    }

    [Fact]
    public void DamageLeavesTheSeaFloorWholeAndAKilledEnemyPaysOnce()
    {
        level.Run(1);
        // The sea floor takes 100 damage and keeps 1 health. The mine takes two hits of 1, and a
        // score of 150 shows it paid only once.
        EnemyData floor = All<EnemyData>().First(e => e.ut_typeA == SpecifiedTypeA.seaFloor);
        floor.TakeDamage(Player.gameObject, 100);
        Assert.Equal(1f, floor.health);

        EnemyData mine = level.SeaMines.transform.GetChild(1).GetComponent<EnemyData>();
        mine.TakeDamage(Player.gameObject, 1);
        mine.TakeDamage(Player.gameObject, 1);
        level.Run(20);
        Assert.Equal("150", level.UI.tx_score.text);
        Assert.True(floor != null);
    }
}
