/*
 * Moves the player with the arrow keys and fires a laser with Space. Each arrow has a KeyInfo that
 * records whether it is held and when it was last pressed. GetInput picks the most recently
 * pressed held key, so movement stays on one axis, and FixedUpdate applies it as velocity.
 * ShootLaser casts away from the camera, notifies every Roach it touches, spawns a
 * PlayerLaserVisual and briefly shows a fading gun sprite.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Player : MonoBehaviour
{
    /// <summary>
    /// Object containing key values.
    /// </summary>
    private class KeyInfo
    {
        public Vector2 direction;
        /// <summary>
        /// Time.time of the latest press. It is kept after release, so a key that is still held
        /// takes over again when a newer key is let go.
        /// </summary>
        public float lastPressed;

        public bool isDown;

        public KeyInfo(Vector2 direction)
        {
            this.direction = direction;
        }

        /// <summary>
        /// is being pressed.
        /// </summary>
        public void BePressed() { lastPressed = Time.time; isDown = true; }

        /// <summary>
        /// is not being pressed.
        /// </summary>
        public void BeUnPressed() { isDown = false; }
    }

    // Constants
    [SerializeField] private float MOVE_SPEED = 7.0f;
    [SerializeField] private float MOVE_SPEED_SHOOTING_MULTIPLIER = 0.25f;
    [SerializeField] private float SHOOT_COOLDOWN = 0.2f;
    [SerializeField] private float GUN_APPEAR_TIME = 0.25f;

    // State
    private Vector2 lastDirection = Vector2.up;
    private Vector2 directionalInput = Vector2.zero;
    private Vector2 lastKeyDown = Vector2.zero;
    private float moveSpeed;
    private float shootTimer;
    private bool isShooting;
    private float gunAppearTimer;
    [HideInInspector]
    public bool shootingAllowed;
    private int hammerSpriteIndex;

    // Components
    [SerializeField] private GameObject laserVisualsPrefab;

    // Components - Sprites
    [SerializeField] private SpriteRenderer hammerSprite;    
    [SerializeField] private Sprite[] hammerSprites;
    
    [SerializeField] private GameObject gunSpriteHolder;
    [SerializeField] private AudioSource gunAudioSource;

    private Stack<Vector2> keyPresses = new Stack<Vector2>();
    private KeyInfo[] keyInfos;
    private KeyInfo leftKey;
    private KeyInfo rightKey;
    private KeyInfo upKey;
    private KeyInfo downKey;

    // References.
    private Rigidbody2D m_Rigidbody;

    void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody2D>();

        moveSpeed = MOVE_SPEED;

        upKey = new KeyInfo(Vector2.up);
        downKey = new KeyInfo(Vector2.down);
        leftKey = new KeyInfo(Vector2.left);
        rightKey = new KeyInfo(Vector2.right);

        // Array order breaks ties in GetLatestKey: when press times are equal, the earlier entry
        // wins (up, down, left, right).
        keyInfos = new KeyInfo[]
        {
            upKey,
            downKey,
            leftKey,
            rightKey,
        };
    }

    void Update()
    {
        GetInput();

        lastDirection = directionalInput;

        // shootingAllowed is switched on by GameManager only during gameplay.
        if (Input.GetKeyDown(KeyCode.Space) && shootingAllowed)
        {
            ShootLaser();
        }

        if (gunSpriteHolder.activeSelf)
        {
            gunAppearTimer += Time.deltaTime;

            // The map starts at three quarters of GUN_APPEAR_TIME and its output is clamped to
            // 0..1. With 0.25 s the gun stays opaque until about 0.19 s, then fades and is hidden
            // at 0.25 s.
            float gunSpriteAlpha = Den.Math.Map(gunAppearTimer, GUN_APPEAR_TIME * 0.75f, GUN_APPEAR_TIME, 1f, 0f);
            gunSpriteAlpha = Mathf.Clamp(gunSpriteAlpha, 0f, 1f);

            gunSpriteHolder.GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, gunSpriteAlpha);

            if (gunAppearTimer >= GUN_APPEAR_TIME)
            {
                gunSpriteHolder.SetActive(false);
            }
        }
    }
    
    void FixedUpdate()
    {

        // Velocity is overwritten on every physics step, so the player stops as soon as no arrow
        // is held. Zeroing angular velocity keeps collisions from spinning the body.
        m_Rigidbody.velocity = directionalInput * moveSpeed;
        m_Rigidbody.angularVelocity = 0f;
    }

    private void GetInput()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow)) { leftKey.BePressed(); }
        if (Input.GetKeyDown(KeyCode.RightArrow)) { rightKey.BePressed(); }
        if (Input.GetKeyDown(KeyCode.UpArrow)) { upKey.BePressed(); }
        if (Input.GetKeyDown(KeyCode.DownArrow)) { downKey.BePressed(); }

        if (Input.GetKeyUp(KeyCode.LeftArrow))  { leftKey.BeUnPressed(); }
        if (Input.GetKeyUp(KeyCode.RightArrow)) { rightKey.BeUnPressed(); }
        if (Input.GetKeyUp(KeyCode.UpArrow))    { upKey.BeUnPressed(); }
        if (Input.GetKeyUp(KeyCode.DownArrow))  { downKey.BeUnPressed(); }

        // Example: up pressed at 1.0 s and left at 1.5 s, both held, gives left. Releasing left
        // falls back to up, and releasing both gives zero.
        KeyInfo latestKey = GetLatestKey();

        if (latestKey != null)
        {
            directionalInput = latestKey.direction;
        }
        else
        {
            directionalInput = Vector2.zero;
        }
    }
    
    /// <summary>
    /// Picks a held arrow by fixed priority (left, right, up, down) and writes directionalInput
    /// only when one is held.
    /// </summary>
    void GetBackupKey()
    {
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            directionalInput = new Vector2(-1f, 0f);
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            directionalInput = new Vector2(1f, 0f);
        }
        else if (Input.GetKey(KeyCode.UpArrow))
        {
            directionalInput = new Vector2(0f, 1f);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            directionalInput = new Vector2(0f, -1f);
        }
    }

    /// <summary>
    /// Allows the player to shoot roaches.
    /// </summary>
    void ShootLaser()
    {
        gunAudioSource.Play();

        // Points from the camera's position toward the player's. CircleCastAll receives it as a
        // Vector2, so its z is dropped.
        Vector3 directionOfLaser = Vector3.Normalize(transform.position - Camera.main.transform.position);

        // No distance is given, so the cast is unlimited and returns every collider along the
        // path, not just the first.
        var raycasts = Physics2D.CircleCastAll(transform.position, 0.2f, directionOfLaser);
        
        foreach (var hit in raycasts)
        {
            if (hit.collider.tag == "Roach")
            {
                hit.collider.GetComponent<Roach>().OnHitByLaser();
            }
        }

        GameObject obj = Instantiate(laserVisualsPrefab);
        obj.GetComponent<PlayerLaserVisual>().GetFired(transform.position, directionOfLaser);

        gunSpriteHolder.SetActive(true);
        gunSpriteHolder.transform.right = Vector3.Normalize(gunSpriteHolder.transform.position - directionOfLaser);
        gunAppearTimer = 0;
    }

    /// <summary>
    /// Cycle throught the sprite
    /// </summary>
    public void CycleSprite()
    {
        // Called by WallPieceTrigger each time the player enters a wall trigger during gameplay.
        hammerSpriteIndex = Den.Math.Wrap(hammerSpriteIndex + 1, 0, 2);
        hammerSprite.sprite = hammerSprites[hammerSpriteIndex];
    }

    /// <summary>
    /// Get the key on the key board that is latest to be pressed.
    /// </summary>
    /// <returns>The latest key pressed or null</returns>
    KeyInfo GetLatestKey()
    {
        // Only held keys count, and only a strictly later press replaces the current pick. Null
        // means no arrow is held.
        float maxTime = 0;
        KeyInfo maxTimeInfo = null;
        foreach (KeyInfo keyInfo in keyInfos)
        {
            if (keyInfo.isDown && keyInfo.lastPressed > maxTime)
            {
                maxTime = keyInfo.lastPressed;
                maxTimeInfo = keyInfo;
            }
        }

        return maxTimeInfo;
    }
}
