/*
 * Drops one bomb and then bobs its holder for 30 ticks, blocking further drops until the bob ends.
 * MiniBoss reads ready before it calls Drop.
 */
using UnityEngine;

public class MiniBoss_BombHolder : FunctionList {
    public float xDrop;
    public GameObject prefab;
    GameObject spawned;
    float sinCurve;
    Transform spawnHolder;
    public bool ready = true;

    void Start()
    {
        spawnHolder = GameObject.Find("Spawned Objects").transform;
    }

    public void Drop()
    {
        ready = false;

        Vector3 pos = transform.position;
        pos.y += 1; pos.z = -1;
        spawned = Instantiate(prefab, pos, Quaternion.Euler(270, 0, 0), spawnHolder);
        EnemyWeapon script = spawned.GetComponent<EnemyWeapon>();
        script.b1ab1_bomb(xDrop, 10, Quaternion.Euler(260, 270, 0), Quaternion.Euler(280, 270, 0), 1);
        InvokeRepeating("Animation", 0.0f, 0.02f);
    }

    void Animation()
    {
        // sinCurve advances by π/15 per 0.02 s tick and reaches 2π after 30 ticks (0.6 s); the
        // holder moves down in the first half and up in the second.
        float speed = (Mathf.PI / 15); sinCurve += speed;
        if (sinCurve >= Mathf.PI * 2)
        {
            ready = true;
            sinCurve = 0;
            CancelInvoke("Animation");
        }
        else
        {
            transform.position += new Vector3(0, Mathf.Sin(sinCurve) * -5 * Time.deltaTime, 0);
        }
    }
}
