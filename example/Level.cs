// The level that Unity's scene would hold, built by hand with its serialized fields: the start and the tests load it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

public class Level
{
    public Player player;
    public GameManager gameManager;
    public Friend[] friends;
    public Transform[] walls;
    public GameObject roachPrefab;

    /// <summary>
    /// Empties the scene, builds the level with each object asleep, then wakes them in order.
    /// </summary>
    public static Level Load()
    {
        // Resetting first clears the scene list that FindObjectsOfType and Status read, so objects
        // from an earlier Load cannot linger; it also reseeds the random numbers, so the same
        // commands give the same run.
        PlayerLoop.Reset();
        var level = new Level();
        var roots = new List<GameObject>();

        // Roots start inactive, so AddComponent's Activate returns early and no Awake runs before
        // Serialize has set the fields; a child takes its root's inactivity through
        // activeInHierarchy.
        GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0)
        {
            var obj = new GameObject(name);
            if (parent == null)
            {
                obj.SetActive(false);
                roots.Add(obj);
            }
            obj.transform.parent = parent?.transform;
            obj.transform.localPosition = new Vector3(x, y, 0);
            return obj;
        }
        BoxCollider2D Box(GameObject obj, float width, float height, bool isTrigger = false)
        {
            var box = obj.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = isTrigger;
            return box;
        }
        Rigidbody2D Body(GameObject obj)
        {
            var body = obj.AddComponent<Rigidbody2D>();
            body.gravityScale = 0;
            body.freezeRotation = true;
            return body;
        }
        // Each sound gets its own child object, so the stub prints it as parent and child, e.g.
        // "sound: Player/gun".
        SpriteRenderer Art(GameObject parent, string name) => Make(name, parent).AddComponent<SpriteRenderer>();
        AudioSource Sound(GameObject parent, string name) => Make(name, parent).AddComponent<AudioSource>();

        // Prefabs is dropped from roots at the end and never activated, so its children are never
        // awoken or counted; Instantiate copies them and wakes the copy, which has no parent.
        var prefabs = Make("Prefabs");
        var skeleton = Make("Skeleton", prefabs);
        skeleton.AddComponent<SpriteRenderer>();
        var laser = Make("Laser", prefabs);
        laser.AddComponent<LineRenderer>();
        laser.AddComponent<PlayerLaserVisual>();
        var roach = level.roachPrefab = Make("Roach", prefabs);
        roach.tag = "Roach";
        Body(roach);
        Box(roach, 0.4f, 0.4f);
        Art(roach, "sprite");
        Serialize(roach.AddComponent<Roach>(), ("sprites", new[] { new Sprite(), new Sprite() }),
            ("biteParticlePrefab", Make("BiteParticles", prefabs)), ("deathParticlePrefab", Make("DeathParticles", prefabs)),
            ("scurryAudio", Sound(roach, "scurry")), ("gettingEatenScreamSource", Sound(roach, "scream")));
        var egg = Make("RoachEgg", prefabs);
        Art(egg, "sprite").transform.localScale = new Vector3(0.5f, 0.5f, 1);
        // The roach lies outside the egg's hierarchy, so Instantiate leaves this reference as it
        // is, and every cloned egg points at the prefab roach.
        Serialize(egg.AddComponent<RoachEgg>(), ("roachPrefab", roach), ("hatchAudio", Sound(egg, "hatch")));

        var camera = Make("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();

        var player = Make("Player", null, 0, -1);
        player.tag = "Player";
        Body(player);
        Box(player, 0.8f, 0.8f);
        var gun = Make("gun", player);
        Art(gun, "sprite");
        gun.SetActive(false);
        level.player = Serialize(player.AddComponent<Player>(), ("laserVisualsPrefab", laser), ("hammerSprite", Art(player, "hammer")),
            ("hammerSprites", new[] { new Sprite(), new Sprite() }), ("gunSpriteHolder", gun), ("gunAudioSource", Sound(player, "gun")));

        var manager = Make("GameManager");
        var title = Make("TitleScreen", manager);
        title.AddComponent<TextMeshProUGUI>().text = "Press SPACE to start";
        var gameOver = Make("GameOverScreen", manager);
        Make("text", gameOver).AddComponent<TextMeshProUGUI>();
        // Hidden, so its text is skipped by FindObjectOfType and Status shows the title text until
        // the game over screen is activated.
        gameOver.SetActive(false);
        level.gameManager = Serialize(manager.AddComponent<GameManager>(), ("titleScreen", title),
            ("gameOverScreen", gameOver), ("hammerAudioSources", new[] { Sound(manager, "hammer 1"), Sound(manager, "hammer 2"), Sound(manager, "hammer 3") }));

        // Three friends at x = -3, 0 and 3, named Friend 1 to Friend 3; the reach trigger is twice
        // the size of the solid box, and the two share a body, so physics never pairs them with
        // each other.
        level.friends = new[] { (-3, -2.5f), (0, -3.2f), (3, -2.5f) }.Select((at, i) =>
        {
            var friend = Make("Friend " + (i + 1), null, at.Item1, at.Item2);
            Body(friend);
            Box(friend, 0.6f, 0.6f);
            Art(friend, "sprite");
            Box(Make("reach", friend), 1.2f, 1.2f, true);
            return Serialize(friend.AddComponent<Friend>(), ("skeletonPrefab", skeleton), ("chompAudioSource", Sound(friend, "chomp")));
        }).ToArray();

        // Walls sit at x = -6, -2, 2 and 6, y = 2.4; the piece's scale of 4 stretches its unit box
        // to 4 by 1 through lossyScale, and the trigger sits 1.1 below, at y = 1.3.
        level.walls = new[] { -6, -2, 2, 6 }.Select((x, i) =>
        {
            var wall = Make("Wall " + (i + 1), null, x, 2.4f);
            var piece = Make("wallPiece", wall);
            piece.transform.localScale = new Vector3(4, 1, 1);
            piece.AddComponent<MeshRenderer>();
            Box(piece, 1, 1);
            var trigger = Make("trigger", wall, 0, -1.1f);
            trigger.AddComponent<WallPieceTrigger>();
            Serialize(wall.AddComponent<WallPiece>(), ("playerTrigger", Box(trigger, 4, 0.6f, true)), ("wallPiece", piece.transform), ("smashAudioSource", Sound(wall, "smash")));
            Serialize(piece.AddComponent<WallPieceCollider>(), ("m_WallPiece", wall.GetComponent<WallPiece>()));
            // The array holds the pieces, not the wall roots, since Status reads each piece's
            // MeshRenderer and y scale.
            return piece.transform;
        }).ToArray();

        var spawner = Make("RoachSpawner", null, 0, 3.5f);
        Box(Make("zone", spawner), 15, 1.4f, true);
        Serialize(spawner.AddComponent<RoachSpawner>(), ("roachEggPrefab", egg));

        // The four edges have no body, so they stay put and push bodies back inside a box of about
        // 16 by 9.
        var bounds = Make("Bounds");
        Box(Make("top", bounds, 0, 5), 18, 1);
        Box(Make("bottom", bounds, 0, -5), 18, 1);
        Box(Make("left", bounds, -8.5f, 0), 1, 11);
        Box(Make("right", bounds, 8.5f, 0), 1, 11);

        roots.Remove(prefabs);
        // Waking in creation order runs Awake for the camera, player, manager, friends, walls,
        // spawner and bounds in turn, each object's components before its children.
        roots.ForEach(root => root.SetActive(true));
        return level;
    }

    /// <summary>
    /// Sets a component's serialized fields, as loading the scene would.
    /// </summary>
    static T Serialize<T>(T component, params (string name, object value)[] fields)
    {
        foreach (var (name, value) in fields)
        {
            // The name must be a field declared on T itself, since GetField does not return
            // private fields of a base class; a wrong name gives null and SetValue throws
            // NullReferenceException.
            typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }

    /// <summary>
    /// Time, state, player, friends, eggs, roaches, skeletons, each wall piece's thickness and the showing screen's text.
    /// </summary>
    public string Status()
    {
        Vector3 at = player.transform.position;
        // A piece shows its y scale to one decimal, or "gone" once its MeshRenderer is disabled,
        // e.g. "1.0 0.5 gone 1.0".
        string walls = string.Join(" ", this.walls.Select(w => w.GetComponent<MeshRenderer>().enabled ? w.localScale.y.ToString("0.0", CultureInfo.InvariantCulture) : "gone"));
        // Only active objects are counted; skeletons are matched by the "(Clone)" name that
        // Instantiate gives, and with no active text the screen prints as empty quotes.
        return string.Format(CultureInfo.InvariantCulture, "t={0:0.00} {1} player=({2:0.00}, {3:0.00}) friends={4} eggs={5} roaches={6} skeletons={7} walls=[{8}] screen=\"{9}\"",
            Time.time, gameManager.state, at.x, at.y, Object.FindObjectsOfType<Friend>().Length, Object.FindObjectsOfType<RoachEgg>().Length,
            Object.FindObjectsOfType<Roach>().Length, Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.name == "Skeleton(Clone)"),
            walls, Object.FindObjectOfType<TextMeshProUGUI>()?.text);
    }
}
