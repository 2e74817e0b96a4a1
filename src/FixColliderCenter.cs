/*
 * Each frame, sets the sphere collider's z center to minus the object's z, so an unrotated,
 * unscaled object collides on the z = 0 plane.
 */
using UnityEngine;

public class FixColliderCenter : MonoBehaviour
{
	private Transform myTransform;
	private SphereCollider myColllider;

	private void Start ()
	{
		myTransform = GetComponent<Transform>();
		myColllider = GetComponent<SphereCollider>();
	}

	private void Update()
	{
		myColllider.center = new Vector3(0f, 0f, -myTransform.position.z);
	}
}
