/*
 * Retires a projectile once it falls to y ≤ -0.2 or rises to y ≥ 300: physics freezes, the light
 * and particles stop, a splash spawns at that point and the object is destroyed 0.5 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProjectileController : MonoBehaviour
{
    [SerializeField] private GameObject splashPrefab;

    [SerializeField] private Rigidbody rb;
    [SerializeField] private Light light;
    [SerializeField] private ParticleSystem ps;

    private bool isActive = true;

    IEnumerator StartDestroyCoroutine()
	{
        yield return new WaitForSeconds(0.5f);
        Destroy(gameObject);
    }

	private void FixedUpdate()
	{
        if(!isActive) return;

        if (transform.position.y <= -0.2f || transform.position.y >= 300f)
        {
            rb.isKinematic = true;
            light.enabled = false;
            ps.Stop();
            StartCoroutine(StartDestroyCoroutine());
            Instantiate(splashPrefab,transform.position,Quaternion.identity);
            // Cleared so the retirement steps run only once.
            isActive = false;
        }
    }
}
