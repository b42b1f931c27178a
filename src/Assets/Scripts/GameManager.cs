/*
 * Runs the game's three stages. The title screen stays frozen until Space is pressed, gameplay
 * runs while any friend lives, and a frozen game-over screen reports the survived time and quits
 * on Escape. Each Friend counts itself into aliveFriends in Start and out again in Die. Freezing
 * uses Time.timeScale 0, which makes Time.deltaTime zero while Update keeps polling input.
 */
using TMPro;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public enum State
    {
        TitleScreen,
        Gameplay,
        GameOver
    }

    // Components
    [SerializeField] private GameObject titleScreen;
    [SerializeField] private GameObject gameOverScreen;
    [SerializeField] private AudioSource[] hammerAudioSources;

    [HideInInspector] public int aliveFriends;
    [HideInInspector] public State state;
    [SerializeField] public int STARTING_INCREMENTS = 4;
    [SerializeField] public float WALL_GROW_INCREMENT = 0.1f;
    [SerializeField] public float ROACH_SPEED = 10;

    // State
    private float gameTime;
    private int hammerAudioSourceIndex;

    private void Awake()
    {
        // Set in Awake so that Friend and WallPiece can read Services.gameManager from their Start
        // methods.
        Services.gameManager = this;
        Services.player = FindObjectOfType<Player>();
        state = State.TitleScreen;
    }

    private void Start()
    {
        Time.timeScale = 0;
    }

    private void Update()
    {
        switch (state)
        {
            case State.TitleScreen: TitleScreenUpdate(); break;
            case State.Gameplay: GameplayUpdate(); break;
            case State.GameOver: GameOverUpdate(); break;
        }
    }

    /// <summary>
    /// Starts the game when space is pressed on the title screen.
    /// </summary>
    private void TitleScreenUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            titleScreen.SetActive(false);
            Time.timeScale = 1;
            state = State.Gameplay;
        }
    }

    private void GameplayUpdate()
    {
        // Player.shootingAllowed stays false until this runs, so the Space press that leaves the
        // title screen starts the game without firing.
        Services.player.shootingAllowed = true;
        gameTime += Time.deltaTime;

        if (aliveFriends <= 0)
        {
            GameOver();
        }
    }

    private void GameOverUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    private void GameOver()
    {
        Time.timeScale = 0;
        state = State.GameOver;
        gameOverScreen.SetActive(true);
        gameOverScreen.GetComponentInChildren<TextMeshProUGUI>().text = "GAME OVER - You survived for " + gameTime.ToString() + " seconds. Pess eSC to quit";
    }

    /// <summary>
    /// Plays a hammer sound.
    /// </summary>
    public void PlayHammerAudio()
    {
        // Moves to the next source before playing it, with Den.Math.Wrap keeping the index within
        // the array length.
        hammerAudioSourceIndex = Den.Math.Wrap(hammerAudioSourceIndex + 1, 0, hammerAudioSources.Length);
        hammerAudioSources[hammerAudioSourceIndex].Play();
    }
}
