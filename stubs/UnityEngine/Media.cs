// A plain stand-in for the Unity engine's sound, renderers and camera: data holders, nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Plays a silent one-second clip; each Play prints a line naming its object, in place of the speaker.
    /// </summary>
    public class AudioSource : Behaviour
    {
        float playingUntil;

        public bool isPlaying => Time.realtime < playingUntil;

        public void Play()
        {
            playingUntil = Time.realtime + 1;
            Console.WriteLine("sound: " + (transform.parent == null ? "" : transform.parent.name + "/") + name);
        }

        public void Stop() => playingUntil = 0;
    }

    public class Renderer : Behaviour
    {
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public bool flipX;
        public Sprite sprite;
    }

    public class Material
    {
        public Vector2 mainTextureScale = new Vector2(1, 1);
    }

    public class MeshRenderer : Renderer
    {
        public Material material = new Material();
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[0];

        public float widthMultiplier = 1;

        public void SetPositions(Vector3[] positions) => this.positions = (Vector3[])positions.Clone();
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The active camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
    }
}
