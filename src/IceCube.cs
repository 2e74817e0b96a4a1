/*
 * Breaks up a frozen cluster of ice cubes: Unparent re-enables the shooter's collider, drops each
 * child cube with a random physics velocity, resets the shooter's beam cooldown and destroys the
 * holder after two seconds.
 */
using UnityEngine;

public class IceCube : MonoBehaviour
{
    public SphereCollider theShooter;

    private Transform myTransform;
    private Transform spawnHolder;
    private void Start()
    {
        myTransform = GetComponent<Transform>();
        spawnHolder = GameObject.Find("Spawned Objects").transform;
    }

    public void Unparent()
    {
        theShooter.enabled = true;
        int childCount = myTransform.childCount;

        for (int i = 0; i < childCount; i++)
        {
            Transform tmp = myTransform.GetChild(i);

            if (tmp != null)
            {
                IceShooter script = theShooter.GetComponent<IceShooter>();
                Rigidbody rb = tmp.gameObject.AddComponent<Rigidbody>();
                SphereCollider sc = tmp.GetComponent<SphereCollider>();
                rb.velocity = new Vector3(Random.Range(-15, 15), Random.Range(-10, -20), Random.Range(-15, 15));
                sc.enabled = false;

                // Written once per child with the same value; with no children, the shooter's
                // cooldown is left as it was.
                script.hC.cd[0] = script.cooldown_iceBeam;
            }
        }
        Destroy(gameObject, 2f);
    }
}
