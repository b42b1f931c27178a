/*
 * Plays the loaded level through the stub player loop: each test presses and releases keys, runs
 * whole 0.02 s frames and then checks positions, sounds, sprites and the game's state. The helpers
 * share the stubs' static clock, keyboard and scene, so the assembly attribute turns off parallel
 * tests. Tap relies on Input.NextFrame turning a press into one frame of GetKeyDown. Some tests
 * skip the keys and call game methods such as GetBitten or OnHitByLaser directly, or set a
 * velocity or position by hand, to reach a case quickly.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the level that the start builds and plays it through frames and keys.
/// </summary>
public class JobTests
{
    /// <summary>
    /// xUnit makes a new JobTests for each test, so every test starts from its own call to
    /// Level.Load.
    /// </summary>
    readonly Level level = Level.Load();

    /// <summary>
    /// Rounds to whole frames: 0.5 s gives 25 frames and 0.02 s gives 1. Unlike the start's loop,
    /// this does not stop early once Application.Quit has been called.
    /// </summary>
    static void Run(float seconds)
    {
        for (int frame = 0; frame < System.Math.Round(seconds / 0.02f); frame++)
        {
            PlayerLoop.RunFrame(0.02f);
        }
    }

    /// <summary>
    /// One frame with the key down, so GetKeyDown sees it on that frame, then one frame after the
    /// release, so GetKeyUp sees it. Each Tap advances the clock by 0.04 s.
    /// </summary>
    static void Tap(KeyCode key)
    {
        Input.Press(key);
        Run(0.02f);
        Input.Release(key);
        Run(0.02f);
    }

    /// <summary>
    /// Null when no TextMeshProUGUI exists, which is how the tests tell that no text is on screen.
    /// </summary>
    static string Screen => Object.FindObjectOfType<TextMeshProUGUI>()?.text;
    Vector3 PlayerAt => level.player.transform.position;
    GameObject Roach(float x, float y) => Object.Instantiate(level.roachPrefab, new Vector3(x, y, 0), Quaternion.identity);

    [Fact]
    public void TheTitleScreenHoldsEverythingUntilSpace()
    {
        // Held through the title screen to show that movement waits for Space. The key stays held,
        // so once the Tap starts the game the player moves up.
        Input.Press(KeyCode.UpArrow);
        Run(5);
        Assert.Equal(GameManager.State.TitleScreen, level.gameManager.state);
        Assert.Equal("Press SPACE to start", Screen);
        Assert.Equal(-1, PlayerAt.y);
        Assert.Empty(Object.FindObjectsOfType<RoachEgg>());
        Tap(KeyCode.Space);
        Assert.Equal(GameManager.State.Gameplay, level.gameManager.state);
        Assert.Null(Screen);
        Assert.True(PlayerAt.y > -1);
    }

    [Fact]
    public void ArrowKeysMoveThePlayerTheLastPressedWinsAndWallsBlock()
    {
        Tap(KeyCode.Space);
        Input.Press(KeyCode.UpArrow);
        Run(0.2f);
        // Left is pressed while up is still held. From here the player must move left only, so x
        // drops by more than 1 in ten frames and y stays put.
        Input.Press(KeyCode.LeftArrow);
        Run(0.02f);
        Vector3 turned = PlayerAt;
        Run(0.2f);
        Assert.True(PlayerAt.x < turned.x - 1);
        Assert.Equal(turned.y, PlayerAt.y);
        Input.Release(KeyCode.LeftArrow);
        Input.Release(KeyCode.UpArrow);
        // One frame runs after the release, so the player has stopped before the position is
        // taken.
        Run(0.02f);
        Vector3 stopped = PlayerAt;
        Run(0.2f);
        Assert.Equal(stopped, PlayerAt);
        // Two seconds of holding up must leave y between 1 and 1.6, so something above stops the
        // player there.
        Input.Press(KeyCode.UpArrow);
        Run(2);
        Assert.InRange(PlayerAt.y, 1f, 1.6f);
    }

    [Fact]
    public void TheLaserKillsRoachesOnItsLineOnlyAndNotOnTheTitleScreen()
    {
        Tap(KeyCode.Space);
        // The Tap that starts the game must not also fire, so no laser exists yet.
        Assert.Null(Object.FindObjectOfType<PlayerLaserVisual>());
        // Puts the player at x 0, so the roach at x 0 lies on the laser's line and the one at x 6
        // does not.
        level.player.transform.position = new Vector3(0, 1, 0);
        var onLine = Roach(0, 3.5f).GetComponent<Roach>();
        var offLine = Roach(6, 3.5f).GetComponent<Roach>();
        Tap(KeyCode.Space);
        var laser = Object.FindObjectOfType<PlayerLaserVisual>();
        Assert.True(laser.GetComponent<LineRenderer>().widthMultiplier < 0.1f);
        Assert.True(level.player.GetComponentInChildren<AudioSource>().isPlaying);
        // A green of 0 marks the hit roach; the roach off the line keeps plain white.
        Assert.Equal(0, onLine.GetComponentInChildren<SpriteRenderer>().color.g);
        Assert.Equal(Color.white, offLine.GetComponentInChildren<SpriteRenderer>().color);
        float hitAt = onLine.transform.position.y;
        Run(0.2f);
        // The hit roach falls more than 0.5 in 0.2 s. About 0.4 s later it and the laser are gone,
        // while the missed roach stays.
        Assert.True(onLine.transform.position.y < hitAt - 0.5f);
        Run(0.4f);
        Assert.True(onLine == null);
        Assert.True(laser == null);
        Assert.False(offLine == null);
    }

    [Fact]
    public void EggsAppearInTheZoneEverFasterGrowAndHatch()
    {
        Tap(KeyCode.Space);
        var eggs = new List<RoachEgg>();
        // Collects each egg on the first frame it appears. Except keeps eggs already listed from
        // being added twice, and destroyed eggs stay in the list.
        while (Time.time < 8.96f)
        {
            Run(0.02f);
            eggs.AddRange(Object.FindObjectsOfType<RoachEgg>().Except(eggs));
        }
        // By 8.96 s exactly three eggs have appeared: the first has already gone and one roach is
        // out. The later two must lie between 2.8 and 4.2 on y, and the older of them must have
        // grown larger than the newer.
        Assert.Equal(3, eggs.Count);
        Assert.All(eggs.Skip(1), egg => Assert.InRange(egg.transform.position.y, 2.8f, 4.2f));
        Assert.True(eggs[0] == null);
        Assert.True(eggs[1].GetComponentInChildren<SpriteRenderer>().transform.localScale.x > eggs[2].GetComponentInChildren<SpriteRenderer>().transform.localScale.x);
        Assert.Single(Object.FindObjectsOfType<Roach>());

        // Eggs and roaches are destroyed every frame, so up to 100 s only the laying pace is
        // measured. After 99 s each frame adds the eggs it finds, and 1 to 3 must be seen, so eggs
        // still come in the last second.
        int laidInTheLastSecond = 0;
        while (Time.time < 100)
        {
            Run(0.02f);
            var laid = Object.FindObjectsOfType<RoachEgg>();
            laidInTheLastSecond += Time.time > 99 ? laid.Length : 0;
            foreach (var spawned in laid.Concat<Component>(Object.FindObjectsOfType<Roach>()))
            {
                Object.Destroy(spawned.gameObject);
            }
        }
        Assert.InRange(laidInTheLastSecond, 1, 3);
    }

    [Fact]
    public void ARoachScurriesThenHoldsOnToAFriendBitingEachSecondTillItDies()
    {
        Tap(KeyCode.Space);
        Friend friend = level.friends[0];
        // Placed at x -6, away from any friend: within 0.1 s it must have moved and its scurry
        // sound must be playing.
        var roach = Roach(-6, 0);
        var scurry = roach.GetComponentInChildren<AudioSource>();
        Run(0.1f);
        Assert.NotEqual(-6, roach.transform.position.x);
        Assert.True(scurry.isPlaying);
        // Moved 0.5 to the right of the friend. After 0.5 s its offset to the friend is taken and
        // the scurry has stopped.
        roach.transform.position = friend.transform.position + new Vector3(0.5f, 0, 0);
        Run(0.5f);
        Vector3 offset = roach.transform.position - friend.transform.position;
        Assert.False(scurry.isPlaying);
        // After 0.4 s more the offset is unchanged, so the roach moves with the friend, and there
        // is no bite sound yet; 0.2 s later the friend's sound plays.
        Run(0.4f);
        Assert.Equal(offset, roach.transform.position - friend.transform.position);
        Assert.False(friend.GetComponentInChildren<AudioSource>().isPlaying);
        Run(0.2f);
        Assert.True(friend.GetComponentInChildren<AudioSource>().isPlaying);
        // Four seconds more kill the friend, and 0.1 s after that the roach scurries again.
        Run(4);
        Assert.True(friend == null);
        Run(0.1f);
        Assert.True(scurry.isPlaying);
    }

    [Fact]
    public void ADyingRoachDoesNotTakeHoldOfAFriend()
    {
        Tap(KeyCode.Space);
        var roach = Roach(0, 3.5f).GetComponent<Roach>();
        Run(0.02f);
        // Hit directly, then moved onto a friend: within 0.6 s the roach must be destroyed instead
        // of taking hold.
        roach.OnHitByLaser();
        roach.transform.position = level.friends[0].transform.position;
        Run(0.6f);
        Assert.True(roach == null);
    }

    [Fact]
    public void FriendsWanderAndDieOnTheirLastBiteLeavingASkeleton()
    {
        Tap(KeyCode.Space);
        Friend friend = level.friends[1];
        Vector3 start = friend.transform.position;
        // Three seconds with no input must move the friend away from its start.
        Run(3);
        Assert.NotEqual(start, friend.transform.position);
        // Four bites leave the friend alive, red and sounding. The fifth kills it within one
        // frame, leaves aliveFriends at 2 and leaves one Skeleton(Clone) sprite.
        for (int bite = 0; bite < 4; bite++)
        {
            friend.GetBitten();
        }
        Run(0.02f);
        Assert.False(friend == null);
        Assert.Equal(Color.red, friend.GetComponentInChildren<SpriteRenderer>().color);
        Assert.True(friend.GetComponentInChildren<AudioSource>().isPlaying);
        friend.GetBitten();
        Run(0.02f);
        Assert.True(friend == null);
        Assert.Equal(2, level.gameManager.aliveFriends);
        Assert.Single(Object.FindObjectsOfType<SpriteRenderer>(), s => s.name == "Skeleton(Clone)");
    }

    [Fact]
    public void ThePlayerHammersAWallThickerRoachesSmashItAwayAndHammeringBringsItBack()
    {
        Tap(KeyCode.Space);
        Transform wall = level.walls[0];
        SpriteRenderer hammer = Object.FindObjectsOfType<SpriteRenderer>().Single(s => s.name == "hammer");
        Sprite before = hammer.sprite;
        // At x -6, holding up for 0.5 s must set the wall's scale y to 0.5 and change the hammer's
        // sprite.
        level.player.transform.position = new Vector3(-6, 0, 0);
        Input.Press(KeyCode.UpArrow);
        Run(0.5f);
        Input.Release(KeyCode.UpArrow);
        Assert.Equal(0.5f, wall.localScale.y, 3);
        Assert.NotSame(before, hammer.sprite);
        var roach = Roach(-6, 2.6f);
        // The roach's velocity is set again before each of ten frames, so it keeps driving down at
        // 5 units a second into the wall. The wall must then be hidden, lose its collider and play
        // its sound.
        for (int step = 0; step < 10; step++)
        {
            roach.GetComponent<Rigidbody2D>().velocity = Vector2.down * 5;
            Run(0.02f);
        }
        Assert.True(wall.parent.GetComponentInChildren<AudioSource>().isPlaying);
        Assert.False(wall.GetComponent<MeshRenderer>().enabled);
        Assert.False(wall.GetComponent<BoxCollider2D>().enabled);
        // The roach is removed, then the player moves down for 0.3 s and hammers up for 0.3 s.
        // That must show the wall again at scale y 0.1.
        Object.Destroy(roach);
        Input.Press(KeyCode.DownArrow);
        Run(0.3f);
        Input.Release(KeyCode.DownArrow);
        Input.Press(KeyCode.UpArrow);
        Run(0.3f);
        Assert.True(wall.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(0.1f, wall.localScale.y, 3);
    }

    [Fact]
    public void WhenTheLastFriendDiesTheGameStopsShowsTheTimeAndEscapeQuits()
    {
        Tap(KeyCode.Space);
        Run(1);
        // Escape pressed during play must not quit.
        Tap(KeyCode.Escape);
        Assert.False(Application.quitCalled);
        // Five bites per friend, one frame each; the state must stay Gameplay until the last
        // friend is gone.
        foreach (Friend friend in level.friends)
        {
            Assert.Equal(GameManager.State.Gameplay, level.gameManager.state);
            for (int bite = 0; bite < 5; bite++)
            {
                friend.GetBitten();
            }
            Run(0.02f);
        }
        // Game over stops time with timeScale 0. The screen gives the survived time, just over 1 s
        // from the Run(1) and the taps and frames around it.
        Assert.Equal(GameManager.State.GameOver, level.gameManager.state);
        Assert.Equal(0, Time.timeScale);
        Assert.Matches(@"^GAME OVER - You survived for 1\.\d+ seconds", Screen);
        // Escape on the game-over screen must set Application.quitCalled.
        Tap(KeyCode.Escape);
        Assert.True(Application.quitCalled);
    }
}
