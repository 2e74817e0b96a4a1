using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's stand-in keeps one scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the level as example/ builds it, with a fixed seed, and fails if any script
/// threw on the way.
/// </summary>
public abstract class LevelTest : IDisposable
{
    protected readonly Level level;

    protected LevelTest()
    {
        UnityEngine.Random.InitState(1);
        level = Level.Build();
    }

    public void Dispose() => Assert.Empty(Engine.Errors);

    protected PlayerMovement Player => level.Player;

    /// <summary>Puts the player at a place of the route, as if it had swum there.</summary>
    protected void Teleport(float x, float y)
    {
        Player.transform.position = new Vector3(x, y, 0f);
        Player.GetComponent<Rigidbody>().MovePosition(Player.transform.position);
    }

    protected static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    protected static GameObject[] Clones(string prefab) =>
        All<Transform>().Where(t => t.name == prefab + "(Clone)").Select(t => t.gameObject).ToArray();

    protected static AudioSource[] Sounds(string clip) =>
        GameObject.Find("Main Camera").GetComponentsInChildren<AudioSource>().Where(a => a.clip != null && a.clip.name == clip).ToArray();

    /// <summary>Runs frames with the inputs held until the condition holds; returns the frames it took.</summary>
    protected int RunUntil(Func<bool> condition, int most, params string[] inputs)
    {
        for (int frames = 1; frames <= most; frames++)
        {
            level.Run(1, inputs);
            if (condition()) return frames;
        }
        throw new Xunit.Sdk.XunitException($"not reached within {most} frames: {level.Screen()}");
    }

    protected float Timer => float.Parse(level.UI.tx_timer.text);
}
