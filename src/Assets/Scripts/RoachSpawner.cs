using UnityEngine;

public class RoachSpawner : MonoBehaviour
{

    [SerializeField] private float SPAWN_INCREMENT = 3f;

    // Components
    [SerializeField] private GameObject roachEggPrefab;

    // State
    private float spawnTimer;

    // References
    private BoxCollider2D spawnZone;

    private void Awake()
    {
        spawnZone = GetComponentInChildren<BoxCollider2D>();
    }

    private void Update()
    {
        spawnTimer += Time.deltaTime;

        // Spwan a Roach when timer is equal to the spawn increment time.
        if (spawnTimer >= SPAWN_INCREMENT)
        {
            // Each spawn shortens the interval by 0.05 s, down to a floor of 0.5 s. From 3 s that
            // takes 50 spawns. Setting the timer to 0 drops any overshoot.
            SPAWN_INCREMENT = Mathf.Max(SPAWN_INCREMENT - 0.05f, 0.5f);
            SpawnEgg();
            spawnTimer = 0;
        }
    }

    /// <summary>
    /// Spawns a Roach.
    /// </summary>
    void SpawnEgg()
    {
        Instantiate(roachEggPrefab, GetSpawnPosition(), Quaternion.identity);
    }

    /// <summary>
    /// Returns a spawn position.
    /// </summary>
    private Vector3 GetSpawnPosition()
    {
        Vector3 spawnPosition = spawnZone.bounds.center;

        // Picks a uniformly random point inside the zone's bounds, at the spawner's depth.
        spawnPosition.x += Random.Range(-spawnZone.bounds.extents.x, spawnZone.bounds.extents.x);
        spawnPosition.y += Random.Range(-spawnZone.bounds.extents.y, spawnZone.bounds.extents.y);
        spawnPosition.z = transform.position.z;

        return spawnPosition;
    }
}
