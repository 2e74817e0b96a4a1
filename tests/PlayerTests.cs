/*
 * Tests the player's behaviour by driving the built level frame by frame with held inputs, then
 * checking the player, camera, UI text, spawned missiles, effects and sounds against fixed
 * numbers. Each fixed number assumes frames of 0.02 seconds: a 90-second timer shows 89.00 after
 * 50 frames. Several tests move the player with Teleport and then wait with RunUntil, whose frame
 * count is sometimes the value under test. Objects Unity has destroyed compare equal to null, so a
 * test waits on "x == null" to see when something is removed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The player's jobs: moving, firing, scoring, the timer, dying, pausing and quitting.</summary>
public class PlayerTests : LevelTest
{
    /// <summary>
    /// Alive, with the second child inactive; that child is active right after a respawn, and
    /// touching an enemy while it is active does not kill the player.
    /// </summary>
    bool Vulnerable() => !Player.isDead && !Player.transform.GetChild(1).gameObject.activeSelf;

    /// <summary>
    /// Counts this type's missiles across the whole scene, not only those fired this frame.
    /// </summary>
    static int Count(PlayerMissleType type) => All<MissleMovement>().Count(m => m.moveType == type);

    [Fact]
    public void MovingStaysOnScreenWhileTheCameraAndWaterFollowForwardOnly()
    {
        Transform water = level.Camera.waterTransform;
        level.Run(100, "right");
        level.Run(1);
        float x = Player.transform.position.x;
        Assert.InRange(x, 55f, 61f);
        Assert.Equal(x, level.Camera.currentX, 3);
        Assert.Equal(x / 3200f, level.Camera.gameState_percentage, 4);

        // After moving back, the camera keeps the furthest x it reached, while the player ends
        // exactly 40 units behind it.
        level.Run(150, "left");
        Assert.Equal(x, level.Camera.currentX, 3);
        Assert.Equal(x - 40f, Player.transform.position.x, 3);

        level.Run(100, "up");
        Assert.Equal(33f, Player.transform.position.y, 3);
        Assert.False(water.gameObject.activeSelf);

        // Going down again brings the water back and places it at the player's x and the camera's
        // y, at z -30.
        level.Run(60, "down");
        Assert.True(water.gameObject.activeSelf);
        Assert.Equal(new Vector3(x, level.Camera.currentY, -30f), water.position);
    }

    [Fact]
    public void FireLaunchesMissilesAndBombsWhileBombsRemain()
    {
        level.Run(1, "fire1");
        MissleMovement forward = All<MissleMovement>().Single();
        level.Run(10);
        Assert.Equal(10f, forward.GetComponent<Rigidbody>().velocity.x, 3);
        float lastX = 0f;
        // The lambda saves the missile's x on every frame so that the last place is still known
        // once the destroyed missile reads as null.
        RunUntil(() => { if (forward != null) lastX = forward.transform.position.x; return forward == null; }, 200);
        Assert.True(lastX > level.Camera.maxX + 4f - 2f);

        // One bomb volley gives three Upward and two Down missiles and uses the last bomb; 100
        // idle frames later one bomb has come back.
        level.Run(60, "fire2");
        Assert.Equal(3, Count(PlayerMissleType.Upward));
        Assert.Equal(2, Count(PlayerMissleType.Down));
        Assert.Equal(0, Player.remainingBoom);
        level.Run(100);
        Assert.Equal(1, Player.remainingBoom);

        // After 150 frames of "up", fire2 launches an Upward2 missile rising at 30.
        level.Run(150, "up");
        level.Run(1, "fire2");
        MissleMovement cannon = All<MissleMovement>().Single(m => m.moveType == PlayerMissleType.Upward2);
        Assert.Equal(30f, cannon.GetComponent<Rigidbody>().velocity.y, 3);
    }

    [Fact]
    public void KillingAnEnemyScoresItsTimeAndPointsWithAPopUp()
    {
        Teleport(260f, -34f);
        Turret1 turret = level.Turret1;
        bool flashed = false;
        float before = 0f;
        // On each frame before the kill, this records whether the turret flashed red and the
        // timer's value, so before is the timer on the frame before the kill.
        RunUntil(() =>
        {
            if (turret == null) return true;
            flashed |= turret.hC.myRenderer[0].material.color.Equals(Color.red);
            before = Timer;
            return false;
        }, 400, "fire1");

        Assert.True(flashed);
        // The kill frame takes one frame's 0.02 and adds 8; for example, 70.00 becomes 77.98.
        Assert.Equal(before - 0.02f + 8f, Timer, 2);
        Assert.NotEmpty(Clones("fire01"));
        Assert.NotEmpty(Sounds("bomb0"));
        Text popUp = All<Text>().First(t => t.text == "+100");
        // The score text is still below 100 on the kill frame, then reaches 100 within 10 frames
        // while the pop-up shrinks; 45 frames later the pop-up is gone.
        Assert.True(int.Parse(level.UI.tx_score.text) < 100);

        level.Run(10);
        Assert.True(popUp.fontSize < 40);
        Assert.True(int.Parse(level.UI.tx_score.text) >= 100);
        level.Run(45);
        Assert.True(popUp == null);
    }

    [Fact]
    public void TheTimerCountsDownAndKillsThePlayerThenTheShieldBarFollowsTheShield()
    {
        level.Run(50);
        Assert.Equal("89.00", level.UI.tx_timer.text);

        // 4500 frames is 90 seconds at 0.02 per frame, the time the full timer needs to run out.
        RunUntil(() => Player.isDead, 4500);
        Assert.Equal("0.00", level.UI.tx_timer.text);

        RunUntil(() => !Player.isDead, 300);
        level.Run(1);
        Assert.Equal(90f, Timer, 1);
        level.Run(10);
        // The slider may lag the shield by at most 0.021, just over one frame's 0.02.
        Assert.InRange(level.UI.shiled_slider.value - Player.shieldPower, 0f, 0.021f);
        Assert.InRange(level.UI.shiled_slider.value, 4f, 5f);
        Assert.Equal(Vector3.one, level.UI.shiled_image.rectTransform.localScale);

        RunUntil(() => Player.shieldPower <= 0f, 300);
        level.Run(1);
        Assert.Equal(Vector3.zero, level.UI.shiled_image.rectTransform.localScale);
    }

    [Fact]
    public void TouchingAnEnemyKillsThePlayerWhoComesBackShieldedToHarmEnemies()
    {
        // Touching the turret unshielded kills the player, and the turret keeps its health of 4.
        Teleport(300f, -36f);
        level.Run(2);
        Assert.True(Player.isDead);
        Assert.Equal(4f, level.Turret1.health);
        Assert.False(Player.lifeIcon[2].enabled);
        Assert.True(Player.cracking_red.color.a > 0f);
        Assert.False(level.Camera.isFollowingThePlayer);
        float y = Player.transform.position.y;
        level.Run(100);
        Assert.True(Player.transform.position.y < y - 10f);
        Assert.True(Player.cracking_glass.Count(g => g.GetComponent<Image>().enabled) >= 4);

        RunUntil(() => !Player.isDead, 300);
        Assert.True(Player.transform.GetChild(1).gameObject.activeSelf);
        // The respawn places the player between 2 and 10 units right of the camera's minX.
        Assert.InRange(Player.transform.position.x, level.Camera.minX + 2f, level.Camera.minX + 10f);

        // While shielded the player survives the same touch, and the turret is destroyed.
        Teleport(300f, -33f);
        level.Run(2);
        Assert.False(Player.isDead);
        Assert.True(level.Turret1 == null);
    }

    [Fact]
    public void AfterTheLastLifeTheContinueCountsDownAndRBringsBackThreeLives()
    {
        level.Run(1);
        for (int life = 0; life < 3; life++)
        {
            Player.PlayerDeath();
            // Waits until either the continue prompt shows or the player is vulnerable again, so
            // each PlayerDeath after the first hits a player who can die.
            RunUntil(() => level.ContinueText.text != "" || Vulnerable(), 600);
        }
        Assert.Equal("Press 'R' to continue (10)", level.ContinueText.text);
        Assert.Equal(0, Player.lifeIcon.Count(i => i.enabled));
        // 50 frames are one second, so the countdown goes from 10 to 9.
        level.Run(50);
        Assert.Equal("Press 'R' to continue (9)", level.ContinueText.text);

        level.Run(1, "r");
        level.Run(1);
        Assert.Equal("", level.ContinueText.text);
        Assert.Equal(3, Player.lifeIcon.Count(i => i.enabled));
        RunUntil(() => !Player.isDead, 40);

        // Losing all three lives again without pressing R lets the countdown reach 0 and ask for
        // the "Lose" scene.
        for (int life = 0; life < 3; life++)
        {
            RunUntil(Vulnerable, 600);
            Player.PlayerDeath();
        }
        RunUntil(() => Engine.SceneRequested != null, 1000);
        Assert.Equal("Lose", Engine.SceneRequested);
        Assert.Equal("Press 'R' to continue (0)", level.ContinueText.text);
    }

    [Fact]
    public void AddedTimeStaysWithin0And99AndNeedsALivingPlayer()
    {
        level.Run(1);
        level.UI.AddTime(50f);
        level.Run(1);
        // 89.98 plus 50 is capped at 99, and one more frame gives 98.98.
        Assert.Equal(98.98f, Timer, 2);
        // Subtracting 200 stops at 0.00, and reaching 0 kills the player.
        level.UI.AddTime(-200f);
        level.Run(1);
        Assert.Equal("0.00", level.UI.tx_timer.text);
        Assert.True(Player.isDead);

        string frozen = level.UI.tx_timer.text;
        // The added 30 seconds must not show, because the player is dead.
        level.UI.AddTime(30f);
        level.Run(1);
        Assert.Equal(frozen, level.UI.tx_timer.text);
    }

    [Fact]
    public void CancelPausesAndHoldsMissilesUntilCancelOrResume()
    {
        level.Run(30, "fire1");
        MissleMovement missle = All<MissleMovement>().First();
        level.Run(1, "cancel");
        level.Run(1);
        Vector3 speed = missle.GetComponent<Rigidbody>().velocity, place = missle.transform.position;
        string timer = level.UI.tx_timer.text;
        int missles = All<MissleMovement>().Length;
        // While paused, 20 frames of moving and firing must leave the missile, the timer and the
        // missile count as they were.
        level.Run(20, "right", "fire1");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(level.Menu.activeSelf);
        Assert.False(Player.enabled);
        Assert.False(level.Camera.enabled);
        Assert.Equal(speed, missle.GetComponent<Rigidbody>().velocity);
        Assert.Equal(place, missle.transform.position);
        Assert.Equal(timer, level.UI.tx_timer.text);
        Assert.Equal(missles, All<MissleMovement>().Length);

        level.Run(1, "cancel");
        level.Run(1);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(level.Menu.activeSelf);
        // Once unpaused, the held missile keeps speeding up along x.
        Assert.True(missle.GetComponent<Rigidbody>().velocity.x > speed.x);

        level.Run(1, "cancel");
        level.Run(1, "resume");
        Assert.False(level.Menu.activeSelf);
        Assert.True(Player.enabled);
        level.Run(1, "quit");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void EscapeQuits()
    {
        level.Run(5);
        Assert.False(Engine.QuitRequested);
        level.Run(1, "escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void EffectsAndSoundsAreRemovedAfterTheirTime()
    {
        Teleport(0f, -38f);
        level.Run(1, "fire1");
        AudioSource shot = Sounds("shoot2").Single();
        int frames = RunUntil(() => shot == null, 100);
        // The sound is removed after 1/pitch seconds at 0.02 per frame; at pitch 1 that is 50 or
        // 51 frames.
        Assert.InRange(frames, 1f / shot.pitch / 0.02f, 1f / shot.pitch / 0.02f + 1f);

        ParticleSystem fire = null;
        RunUntil(() => (fire = Clones("fire02").FirstOrDefault()?.GetComponent<ParticleSystem>()) != null, 100, "fire2");
        Assert.True(fire.isPlaying);
        Assert.Equal(3f, fire.main.simulationSpeed);
        Assert.Equal(Vector3.one * 6f, fire.transform.localScale);
        Assert.Equal(GameObject.Find("Spawned Objects").transform, fire.transform.parent);
        // The fire02 effect is removed 16 or 17 frames after it is first found.
        frames = RunUntil(() => fire == null, 100);
        Assert.InRange(frames, 16, 17);
    }
}
