/*
 * Fires projectile prefabs at a fixed interval while shooting is on. Each one moves along the
 * shooter's local x axis, with a random sideways deviation bounded by spread.
 */
using UnityEngine;

public class ProjectileShooter : MonoBehaviour
{
    [SerializeField] private GameObject projectilePrefab;
    [Range(0.01f,1f)] public float fireDelay = 1f;
    public float speed = 1f;
    [Range(0f,1f)] public float spread = 1f;

    private bool isShooting = true;
    private float timer = 0f;

    private Transform transform;

	private void Awake()
	{
        transform = GetComponent<Transform>();
	}

	public void SetShootState(bool state) => isShooting = state;

	public void SetAngle(float angle) => transform.parent.rotation = Quaternion.Euler(0f,90f,angle);

	private void Update()
    {
        if(!isShooting) return;

        // Fires at most one projectile per frame, and resetting to 0 drops any overshoot, so the
        // real interval can be slightly longer than fireDelay.
        if(timer >= fireDelay)
		{
            GameObject projectile = Instantiate(projectilePrefab,transform.position,Quaternion.identity);
            Rigidbody rb = projectile.GetComponent<Rigidbody>();
            rb.velocity = transform.rotation * new Vector3(1,Random.Range(-spread,spread),Random.Range(-spread,spread)).normalized * speed;
            timer = 0f;
        }

        timer += Time.deltaTime;
    }
}
