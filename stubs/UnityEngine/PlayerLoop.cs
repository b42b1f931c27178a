// A plain stand-in for the Unity engine: the player loop, the clock, the keyboard and the application.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The host runs the game one frame at a time.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();

        /// <summary>
        /// Empties the scene and sets the clock, the keys and the random numbers back, for a new level.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            doomed.Clear();
            Physics2D.contacts.Clear();
            Time.time = Time.realtime = 0;
            Time.timeScale = 1;
            Input.held.Clear();
            Input.pressed.Clear();
            Input.released.Clear();
            Random.source = new System.Random(0);
            Application.quitCalled = false;
        }

        /// <summary>
        /// Start where due, then FixedUpdate and physics (unless time stands still), Update, and the frame's Destroy calls.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtime += seconds;
            Input.NextFrame();
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            if (Time.timeScale > 0)
            {
                foreach (MonoBehaviour b in behaviours)
                {
                    b.Send("FixedUpdate");
                }
                Physics2D.Step(Time.deltaTime);
            }
            foreach (MonoBehaviour b in behaviours)
            {
                b.Send("Update");
            }
            doomed.ForEach(o => o.Kill());
            doomed.Clear();
        }
    }

    public static class Time
    {
        internal static float realtime;

        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode
    {
        Space,
        Escape,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow
    }

    /// <summary>
    /// The host presses and releases keys; GetKeyDown and GetKeyUp are true on the one frame after.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        static KeyCode[] down = new KeyCode[0];
        static KeyCode[] up = new KeyCode[0];

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static void Press(KeyCode key)
        {
            if (held.Add(key))
            {
                pressed.Add(key);
            }
        }

        public static void Release(KeyCode key)
        {
            if (held.Remove(key))
            {
                released.Add(key);
            }
        }

        internal static void NextFrame()
        {
            down = pressed.ToArray();
            up = released.ToArray();
            pressed.Clear();
            released.Clear();
        }
    }

    public static class Application
    {
        /// <summary>
        /// Set by Quit, for the host to stop.
        /// </summary>
        public static bool quitCalled { get; internal set; }

        public static void Quit() => quitCalled = true;
    }
}
