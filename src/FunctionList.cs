/*
 * Shared helper base for game objects. It provides polar and angle math and random rotations. It
 * spawns timed particle and sprite effects under the scene object named "Spawned Objects",
 * disables colliders, and plays one-shot sounds from the main camera. Spawned effects and audio
 * sources are destroyed after a time derived from their speed or duration, so callers need not
 * clean them up. The static isPaused flag holds one pause state for the whole game and is read by
 * missile updates to stop their steering.
 */
using UnityEngine;
using System;

public class FunctionList : MonoBehaviour
{
    /// <summary>
    /// Static, so one pause state is shared across all instances; MissleMovement skips its
    /// per-frame steering while it is true.
    /// </summary>
    public static bool isPaused;

    /// <summary>
    /// Angle 0 points along +y and 90 along +x (sine for x, cosine for y), so distance 10 at angle
    /// 90 gives (10, 0, 0); z stays 0.
    /// </summary>
    public Vector3 PolarPosition(float distance, float angle)
    {
        // Set return
        Vector3 temp = Vector3.zero;

        // Apply the polar position
        temp.x += distance * Mathf.Sin(angle * Mathf.Deg2Rad);
        temp.y += distance * Mathf.Cos(angle * Mathf.Deg2Rad);

        return temp;
    }

    /// <summary>
    /// Atan2 from A to B in the XY plane, measured from +x counter-clockwise in the range -180 to
    /// 180, which is a different zero and direction from PolarPosition; A (0,0) and B (0,5) give
    /// 90.
    /// </summary>
    public float GetAngleBetweenVectors(Vector3 locA, Vector3 locB)
    {
        // Set return
        float ret = 0;

        // Angle
        ret = Mathf.Rad2Deg * Mathf.Atan2(locB.y - locA.y, locB.x - locA.x);

        return ret;
    }

    /// <summary>
    /// Distance in the XY plane only with z ignored, so (0,0,0) to (3,4,9) gives 5.
    /// </summary>
    public float GetDistanceBetweenVectors(Vector3 locA, Vector3 locB)
    {
        float ret = 0;
        float x_d = locB.x - locA.x;
        float y_d = locB.y - locA.y;

        ret = Mathf.Sqrt((x_d * x_d) + (y_d * y_d));
        return ret;
    }
    
    /// <summary>
    /// The int overload of Random.Range is used, so each axis gets a whole degree from 0 to 359.
    /// </summary>
    public Quaternion RandomRotation()
    {
        return Quaternion.Euler(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360));
    }

    /// <summary>
    /// Needs a prefab at Resources/Effects/name with a ParticleSystem on its root, and a scene
    /// object named "Spawned Objects" to hold it.
    /// </summary>
    public ParticleSystem NewParticleSystem(string name, Vector3 position, Vector3 scale, float speed)
    {
        GameObject effect = Instantiate(Resources.Load("Effects/" + name)) as GameObject;
        Transform spawnedEffect  = GameObject.Find("Spawned Objects").transform;
        ParticleSystem myParticleSystem = effect.GetComponent<ParticleSystem>();

        effect.transform.parent = spawnedEffect;
        effect.transform.position = position;
        effect.transform.localScale = scale;

        // Only this effect gets a random orientation.
        if (name == "fire03")
        {
            effect.transform.rotation = RandomRotation();
        }

        var effectMainSetting = myParticleSystem.main;
        // The requested speed scales the prefab's own simulation speed, and the object lives for
        // its start lifetime divided by that result: lifetime 2, prefab speed 1 and speed 2 give
        // simulation speed 2 and removal after 1 second.
        float effectParticleSpeed = speed * effectMainSetting.simulationSpeed;
        float destroyTime = effectMainSetting.startLifetimeMultiplier / effectParticleSpeed;

        effectMainSetting.simulationSpeed = effectParticleSpeed;

        myParticleSystem.Play();

        // This one effect is kept half a second longer than its computed lifetime.
        if(name == "water splash01")
        {
            destroyTime += 0.5f;
        }

        Destroy(effect, destroyTime);

        return myParticleSystem;
    }

    /// <summary>
    /// Unlike particles, the sprite effect lives exactly the given duration, whatever the animation
    /// speed.
    /// </summary>
    public GameObject NewSpriteEffect(string name, Vector3 position, Vector3 scale, float speed, float duration)
    {
        GameObject effect = Instantiate(Resources.Load("SpriteSheet/" + name)) as GameObject;
        Transform spawnedEffect = GameObject.Find("Spawned Objects").transform;

        effect.transform.parent = spawnedEffect;
        effect.transform.position = position;
        effect.transform.localScale = scale;

        Destroy(effect, duration);

        Animator effectAnim = effect.GetComponent<Animator>();
        effectAnim.speed = speed;

        return effect;
    }

    /// <summary>
    /// Turns off the first sphere, capsule, box and mesh collider on this object, skipping any type
    /// it lacks, so it stops receiving triggers and collisions.
    /// </summary>
    public void DisableComponent()
    {
        SphereCollider tempS = GetComponent<SphereCollider>();
        CapsuleCollider tempC = GetComponent<CapsuleCollider>();
        BoxCollider tempB = GetComponent<BoxCollider>();
        MeshCollider tempM = GetComponent<MeshCollider>();

        if (tempS != null) { tempS.enabled = false; }

        if (tempC != null) { tempC.enabled = false; }

        if (tempB != null) { tempB.enabled = false; }

        if (tempM != null) { tempM.enabled = false; }
    }

    public Quaternion Vector3toQuaternion(Vector3 reference)
    {
        return Quaternion.Euler(reference.x, reference.y, reference.z);
    }

    /// <summary>
    /// Each call adds a new AudioSource to the object named "Main Camera", so overlapping sounds do
    /// not cut each other off.
    /// </summary>
    public void PlayAudio(string name, float volume, float speed)
    {
        GameObject mainCam = GameObject.Find("Main Camera");

        AudioSource tempAudio = mainCam.AddComponent<AudioSource>();
        AudioClip tempClip = Resources.Load("Audio/SoundEffect/" + name) as AudioClip;

        tempAudio.clip = tempClip;
        tempAudio.volume = volume;
        // Pitch doubles as playback speed.
        tempAudio.pitch = speed;
        tempAudio.Play();

        // The source is removed when the clip ends at that pitch: a 2 s clip at pitch 0.8 lasts
        // 2.5 s.
        Destroy(tempAudio, tempClip.length / speed);
    }
}
