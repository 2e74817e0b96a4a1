/*
 * Blows up a mine group on request: while killingChildObjects is set, it damages its first child
 * by 100 each frame. Once it has no children, it sprays fragments from each recorded position and
 * destroys itself. Positions are cached in Start, so later movement of those objects is ignored.
 */
using UnityEngine;

[System.Serializable]
public class ExplodeTime
{
    public Transform explodeObject;
    public int miniMineAmount;
}

public class SeaMineExplode : FunctionList {
    public GameObject explodeEffect, explodeEffectHolder;
    public ExplodeTime[] explodeTimes;
    public bool killingChildObjects;
    Vector3[] explodePosition;
    void Start()
    {
        explodePosition = new Vector3[explodeTimes.Length];
        for (int i = 0; i < explodeTimes.Length; i++)
        {
            explodePosition[i] = explodeTimes[i].explodeObject.position;
        }
    }
    void Update()
    {
        if (killingChildObjects)
        {
            int miniMineCounter = transform.childCount;
            if (miniMineCounter > 0)
                transform.GetChild(0).GetComponent<EnemyData>().TakeDamage(null, 100);
            else
            {
                for (int i = 0; i < explodePosition.Length; i++)
                {
                    for (int j = 0; j < explodeTimes[i].miniMineAmount; j++)
                    {
                        GameObject minePart = Instantiate(explodeEffect, explodePosition[i], Quaternion.Euler(0, 0, 0));
                        // The angles passed to PolarPosition are evenly spaced: with
                        // miniMineAmount 4 they are 0, 90, 180 and 270. Each fragment moves at its
                        // EnemyWeapon movementSpeed and is removed after 3 seconds.
                        Vector3 dir = PolarPosition(1, (360f / explodeTimes[i].miniMineAmount) * j);
                        Rigidbody rb = minePart.GetComponent<Rigidbody>();
                        minePart.transform.parent = explodeEffectHolder.transform;
                        rb.velocity = dir * minePart.GetComponent<EnemyWeapon>().movementSpeed;
                        rb.angularVelocity = dir * 25;
                        Destroy(minePart, 3);
                    }
                }
                Destroy(this.gameObject);
            }
        }
    }
}
