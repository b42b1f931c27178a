/*
 * Grows an egg into a roach over MATURATION_TIME. The sprite fades in and scales up from zero. At
 * maturity the egg is hidden, one roach spawns with a hatch sound, and the object lives on until
 * that sound stops.
 */
using UnityEngine;

public class RoachEgg : MonoBehaviour
{
    // Constants
    [SerializeField] private float MATURATION_TIME = 3f;

    // Components
    [SerializeField] private GameObject roachPrefab;
    [SerializeField] private AudioSource hatchAudio;

    // State
    private float maturationTimer;
    private float fullScale;
    private bool doNotSpawn;

    // Reference
    private SpriteRenderer m_SpriteRenderer;

    /// <summary>
    /// First command of the egg - Get necessary components and values.
    /// </summary>
    void Awake()
    {
        m_SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        fullScale = m_SpriteRenderer.transform.localScale.x;
        m_SpriteRenderer.transform.localScale = Vector3.zero;
        m_SpriteRenderer.transform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(-180f, 180f));
    }

    void Update()
    {
        maturationTimer += Time.deltaTime;

        Color visibilityColor = m_SpriteRenderer.color;
        // Alpha reaches 1 at 20% of MATURATION_TIME and scale reaches fullScale at 80%. With 3 s,
        // that is 0.6 s and 2.4 s, and the egg hatches at 3 s.
        visibilityColor.a = Den.Math.Map(maturationTimer, 0f, MATURATION_TIME * 0.2f, 0f, 1f);
        visibilityColor.a = Mathf.Clamp(visibilityColor.a, 0f, 1f);
        m_SpriteRenderer.color = visibilityColor;

        m_SpriteRenderer.transform.localScale = Vector3.one * Mathf.Clamp(Den.Math.Map(maturationTimer, 0f, MATURATION_TIME * 0.8f, 0.01f, fullScale), 0f, fullScale);

        if (maturationTimer >= MATURATION_TIME)
        {
            m_SpriteRenderer.enabled = false;

            if (!doNotSpawn)
            {
                hatchAudio.Play();
                Object.Instantiate(roachPrefab, transform.position, Quaternion.identity);
            }

            // doNotSpawn limits hatching to one roach and one sound, while later frames only wait
            // for hatchAudio to stop.
            doNotSpawn = true;

            // If sound as finished hatching, destory entity.
            if (!hatchAudio.isPlaying)
            {
                Destroy(gameObject);
            }
        }
    }
}
