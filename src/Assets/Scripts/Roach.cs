/*
 * Moves a cockroach through three states. In Running, the enum default, it bounces about on random
 * impulses. In Eating it sticks to a Friend it touched and bites at intervals. In Dying, after a
 * laser hit, it falls and spins while its sprite fades, then is destroyed. Collisions re-kick a
 * living roach, trigger contact with a Friend starts eating, and a dying roach ignores both.
 */
using UnityEngine;

public class Roach : MonoBehaviour
{
    // Controls the behavior of the Roach (Cockroach).
    enum State
    {
        Running,
        Eating,
        Dying,
    }

    // Components
    [SerializeField] private Sprite[] sprites;
    [SerializeField] private GameObject biteParticlePrefab;
    [SerializeField] private GameObject deathParticlePrefab;
    [SerializeField] private AudioSource scurryAudio;
    [SerializeField] private AudioSource gettingEatenScreamSource;

    [SerializeField] private float BITE_INCREMENT = 1.0f;
    private float DEATH_ANIMATION_LENGTH = 0.5f;

    // State
    private State state;
    private Vector3 eatingOffset;
    private Friend personIAmEating;
    private float biteTimer;
    private float deathAnimationTimer;

    // References
    private Rigidbody2D m_Rigidbody;
    private SpriteRenderer m_SpriteRenderer;

    /// <summary>
    /// Roach's first execution - get all neccessary components and values.
    /// </summary>
    public void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody2D>();
        m_SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        m_SpriteRenderer.sprite = sprites[Random.Range(0, sprites.Length)];
        AddForceInRandomDirection();
    }

    void Update()
    {
        switch (state)
        {
            case State.Running:
                if (!scurryAudio.isPlaying)
                {
                    scurryAudio.Play();
                }

                // A kick can be weak because its random vector may be nearly zero, so any speed
                // under 1 earns another kick on the next frame.
                if (GetSpeed() < 1f)
                {
                    AddForceInRandomDirection();
                }

                m_SpriteRenderer.flipX = Den.Math.TrueOrFalse();
            break;

            case State.Eating:
                if (scurryAudio.isPlaying)
                {
                    scurryAudio.Stop();
                }

                // Unity reports a destroyed Friend as null, so once a bite kills the friend the
                // roach goes back to Running.
                if (personIAmEating == null)
                {
                    state = State.Running;
                    break;
                }
                // Position is set directly from the stored offset, so the roach rides along as the
                // friend walks.
                transform.position = personIAmEating.transform.position + eatingOffset;
                biteTimer += Time.deltaTime;

                // With BITE_INCREMENT 1 and a Friend at its default health of 5, bites land at 1,
                // 2, 3, 4 and 5 seconds, and the fifth destroys the friend.
                if (biteTimer >= BITE_INCREMENT)
                {
                    Instantiate(biteParticlePrefab, transform.position, Quaternion.identity);
                    personIAmEating.GetBitten();
                    biteTimer = 0;
                }
                break;

            case State.Dying:
                if (scurryAudio.isPlaying)
                {
                    scurryAudio.Stop();
                }

                deathAnimationTimer += Time.deltaTime;

                // The timer over 0..DEATH_ANIMATION_LENGTH is mapped onto alpha 1..0, and the
                // colour is held at red.
                float spriteAlpha = Den.Math.Map(deathAnimationTimer, 0f, DEATH_ANIMATION_LENGTH, 1f, 0f);
                m_SpriteRenderer.color = new Color(1f, 0f, 0f, spriteAlpha);

                if (deathAnimationTimer >= DEATH_ANIMATION_LENGTH)
                {
                    Destroy(gameObject);
                }

                break;
        }
    }

    /// <summary>
    /// Knocks the roach away and starts its death when hit by the laser.
    /// </summary>
    public void OnHitByLaser()
    {
        Instantiate(deathParticlePrefab, transform.position, Quaternion.identity);

        m_SpriteRenderer.color = Color.red;
        m_Rigidbody.velocity = Vector3.zero;
        // Gravity and free rotation let the body fall and spin. The Dying state set below makes
        // collisions and triggers be ignored from then on.
        m_Rigidbody.gravityScale = 1;
        m_Rigidbody.freezeRotation = false;
        m_Rigidbody.AddForce(new Vector2(Random.Range(-0.5f, 0.5f), -1f) * 5f, ForceMode2D.Impulse);
        m_Rigidbody.AddTorque(1000f * Den.Math.Either1orNegative1, ForceMode2D.Impulse);
        state = State.Dying;
    }

    /// <summary>
    /// Adds force to Roach (e.g, Cockroach).
    /// </summary>
    void AddForceInRandomDirection()
    {
        // insideUnitCircle returns vectors of any length up to 1, so the impulse ranges from
        // nearly 0 to ROACH_SPEED.
        Vector2 randomDirection = Random.insideUnitCircle;
        m_Rigidbody.AddForce(randomDirection * Services.gameManager.ROACH_SPEED, ForceMode2D.Impulse);
        m_SpriteRenderer.transform.up = Vector3.Normalize((Vector3)randomDirection - m_SpriteRenderer.transform.position);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (state == State.Dying)
        {
            return;
        }

        AddForceInRandomDirection();
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (state == State.Dying)
        {
            return;
        }

        if (collider.GetComponentInParent<Friend>())
        {
            personIAmEating = collider.GetComponentInParent<Friend>();
            // The offset keeps the roach at the spot where it touched the friend rather than
            // snapping it to the friend's centre.
            eatingOffset = transform.position - personIAmEating.transform.position;
            m_Rigidbody.velocity = Vector2.zero;
            state = State.Eating;

            gettingEatenScreamSource.Play();
        }
    }

    /// <summary>
    /// Returns the speed (magnitude of the velocity).
    /// </summary>
    /// <returns>Speed</returns>
    float GetSpeed()
    {
        return m_Rigidbody.velocity.magnitude;
    }
}
