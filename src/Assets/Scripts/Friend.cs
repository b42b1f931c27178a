using UnityEngine;

/// <summary>
/// Runs a small state machine that alternates between pausing and walking in random directions. It
/// counts itself in the game's alive total, and dies after MAX_HEALTH bites.
/// </summary>
public class Friend : MonoBehaviour
{
    /// <summary>
    /// Structure for Finite State Machine (FSM).
    /// And a list of States.
    /// </summary>
    private enum State
    {
        Pause,
        Walk,
        Suffer
    }

    // Components
    [SerializeField] private GameObject skeletonPrefab;
    [SerializeField] private AudioSource chompAudioSource;

    [SerializeField] private int MAX_HEALTH = 5;
    [SerializeField] private float MOVE_SPEED = 3.0f;
    [SerializeField] private Den.FloatRange PAUSE_TIME_RANGE = new Den.FloatRange(0.5f, 2.0f);
    [SerializeField] private Den.FloatRange WALK_TIME_RANGE = new Den.FloatRange(1.0f, 3.0f);
    [SerializeField] private float BITE_ANIMATION_LENGTH = 0.4f;

    // State
    private int currentHealth;
    private float pauseTime;
    private float walkTime;
    private Vector3 walkDirection;
    private float generalTimer;
    private float biteAnimationTimer;
    private bool playingBiteAnimation;

    // FSM
    private State state;

    // References
    private Rigidbody2D m_Rigidbody;
    private SpriteRenderer m_SpriteRenderer;

    /// <summary>
    /// Gets bitten by a Cockroach.
    /// </summary>
    public void GetBitten()
    {
        // Health drops before the check, so with MAX_HEALTH 5 the fifth bite kills. A killing bite
        // skips the chomp sound and hit animation.
        currentHealth--;

        if (currentHealth <= 0)
        {
            Die();
            return;
        }

        chompAudioSource.Play();

        playingBiteAnimation = true;
        biteAnimationTimer = 0;
    }

    /// <summary>
    /// Runs first. Get all componentes and values.
    /// </summary>
    void Awake()
    {
        // Health is set in Awake so it is already full before any roach can bite.
        currentHealth = MAX_HEALTH;
        m_Rigidbody = GetComponent<Rigidbody2D>();
        m_SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    void Start()
    {
        // Start runs after every scene Awake, so Services.gameManager is already set here. Die
        // undoes this increment.
        Services.gameManager.aliveFriends++;
        EnterPause();
    }

    void Update()
    {
        // FSM
        switch (state)
        {
            case State.Pause: PauseUpdate(); break;
            case State.Walk: WalkUpdate(); break;
        }

        // Hit animation
        if (playingBiteAnimation)
        {
            biteAnimationTimer += Time.deltaTime;

            // Red for the first 24% of the animation, e.g. 0.4 * 0.24 = 0.096 s, then white for
            // the rest.
            if (biteAnimationTimer <= BITE_ANIMATION_LENGTH * 0.24f)
            {
                m_SpriteRenderer.color = Color.red;
            }
            else
            {
                m_SpriteRenderer.color = Color.white;
            }

            // Each frame the sprite shakes to a random point up to 0.1 units from the object's
            // origin.
            m_SpriteRenderer.transform.localPosition = Random.insideUnitCircle * 0.1f;

            if (biteAnimationTimer >= BITE_ANIMATION_LENGTH)
            {
                playingBiteAnimation = false;
            }
        }
    }

    /// <summary>
    /// Enter the pause state and set the necesssary values.
    /// </summary>
    void EnterPause()
    {
        state = State.Pause;
        pauseTime = PAUSE_TIME_RANGE.Random;
        // Pause and Walk share generalTimer, so each entry resets it.
        generalTimer = 0;
    }

    /// <summary>
    /// Pauses the entities movement.
    /// </summary>
    void PauseUpdate()
    {
        generalTimer += Time.deltaTime;

        if (generalTimer >= pauseTime)
        {
            EnterWalk();
        }
    }

    /// <summary>
    /// Enter the walk state and set the necessary values for the entitiy to move/walk.
    /// </summary>
    void EnterWalk()
    {
        state = State.Walk;
        walkTime = WALK_TIME_RANGE.Random;
        // Normalized, so the walk speed is always MOVE_SPEED in whatever direction is picked.
        walkDirection = Random.insideUnitCircle.normalized;
        generalTimer = 0;
    }

    /// <summary>
    /// Update entities movement in the game.
    /// </summary>
    void WalkUpdate()
    {
        generalTimer += Time.deltaTime;

        if (generalTimer >= walkTime)
        {
            EnterPause();
            return;
        }

        m_SpriteRenderer.flipX = Den.Math.TrueOrFalse();
        m_Rigidbody.velocity = walkDirection * MOVE_SPEED;
    }

    /// <summary>
    /// Spawns a skeleton and destroys the entity.
    /// </summary>
    void Die()
    {
        // The game manager ends the game once this count reaches zero.
        Services.gameManager.aliveFriends--;
        GameObject skeleton = Object.Instantiate(skeletonPrefab, transform.position, Quaternion.identity);
        skeleton.transform.rotation = Quaternion.Euler(0, 0, Random.Range(-15f, 15f));

        Destroy(gameObject);
    }
}
