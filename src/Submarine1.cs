/*
 * Moves an enemy submarine left by a fixed step each frame and runs two abilities gated by hC.cd
 * entries: a height correction toward the target and a forward missile shot. The submarine
 * destroys itself once it is 5 units left of the camera's minX.
 */
using UnityEngine;
using UnityEngine.UI;

public class Submarine1 : EnemyData
{
    [Header("Individual Data")]
    [Space]
    public float cooldown_missle;
    public float cooldown_height;
    GameObject misslePrefab;
    float xMovement;
    float yMovement;

    void Start()
    {
        hC.cd = new float[2];
        hC.channel = new float[2];
        // The step is taken from the Start frame's deltaTime and then reused unchanged every
        // Update.
        xMovement = -movementSpeed * Time.deltaTime;

        misslePrefab = Resources.Load("Weapons/" + "wp_submarine1") as GameObject;
    }

    void Update()
    {
        Vector3 movement = new Vector3(xMovement, yMovement, 0);
        hC.myRigidbody.MovePosition(movement + hC.myTransform.position);

        if (hC.cd[0] <= 0 && hC.yDistance >= 0.02f)
        {
            InvokeRepeating("s1ab1", 0, 0.02f);
        }
        if (hC.cd[1] <= 0 && hC.xDistance <= 45 && hC.yDistance <= 2)
        {
            s1ab2();
        }
        if (transform.position.x <= hC.myCamera.minX - 5)
        {
            Destroy(gameObject);
        }
    }

    void s1ab1()
    {
        hC.channel[0]++;
        if (hC.channel[0] == 1)
        {
            hC.cd[0] = cooldown_height;
            // For a target 5 units above, the gap is clamped to 2 and divided by 25, giving 0.08
            // per Update until tick 25 zeroes it.
            yMovement = Mathf.Clamp(hC.target.position.y - hC.myTransform.position.y, -2, 2) / 25;
        }
        if (hC.channel[0] == 25)
        {
            yMovement = 0;
            hC.channel[0] = 0;
            CancelInvoke("s1ab1");
        }
    }

    void s1ab2()
    {
        hC.cd[1] = cooldown_missle;
        // The missile spawns 5 units ahead and 2 units below, is parented under hC.spawnHoder and
        // is destroyed after 5 s.
        Vector3 temp = transform.position + new Vector3(-5f, -2f, 0);
        GameObject missle = Instantiate(misslePrefab, temp, Quaternion.Euler(0, 0, 0));
        missle.transform.parent = hC.spawnHoder.transform;
        PlayAudio("shoot2", 1f, 1f);
        Destroy(missle, 5f);
    }
}
