/*
 * Orbits this object around the target's position, about the world up axis, at 80 degrees per
 * second.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour
{
	public GameObject target;
	void Update()
	{
		this.transform.RotateAround(target.transform.position, Vector3.up, 80 * Time.deltaTime);
	}
}
