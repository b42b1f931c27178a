/*
 * Draws a short-lived laser line. GetFired starts it 2.5 units along the shot direction and runs
 * it 100 units beyond that start. Update then narrows its width from 0.1 toward 0 over
 * TOTAL_LIFETIME and destroys the object.
 */
using UnityEngine;

public class PlayerLaserVisual : MonoBehaviour
{
    // Constants

    // How long the laser lasts.
    [SerializeField] private float TOTAL_LIFETIME = 0.4f;

    // State
    private float lifetimeTimer;

    // Components
    private LineRenderer m_LineRenderer;

    void Awake()
    {
        m_LineRenderer = GetComponent<LineRenderer>();
    }

    void Update()
    {
        lifetimeTimer += Time.deltaTime;

        m_LineRenderer.widthMultiplier = Den.Math.Map(lifetimeTimer, 0f, TOTAL_LIFETIME, 0.1f, 0f);

        if (lifetimeTimer >= TOTAL_LIFETIME)
        {
            Destroy(gameObject);
        }
    }

    public void GetFired(Vector3 origin, Vector3 direction)
    {
        origin.z = -0.067f;
        direction.z = origin.z;
        origin += direction * 2.5f;

        m_LineRenderer.SetPositions(new Vector3[] { origin, origin + (direction * 100) });
    }
}
