// Stand-in for the Unity engine's built-in components and assets: Sprite, Texture2D, AudioClip (blank art and
// sound), SpriteRenderer, Animator (parameters, plus the animation events the host attaches), Camera
// (orthographic), 2D colliders (boxes), Rigidbody2D (no forces), AudioSource (writes what it plays to the log).
// Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A blank placeholder for missing art.</summary>
    public class Sprite : Object
    {
        /// <summary>
        /// In this stub the rect is always 100 by 100 and the bounds always 1 by 1, whatever the
        /// sprite, whereas Unity gives each sprite its own rect in its texture and bounds from its
        /// pixels and pixels-per-unit.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, 100, 100); } }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(1, 1, 0)); } }
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    /// <summary>A blank placeholder sound: there is no sound device.</summary>
    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here, while Unity's length is the clip's real duration in
        /// seconds, so a non-looping AudioSource stops counting as playing one simulated second
        /// after Play.
        /// </summary>
        public float length = 1f;
        public bool UnloadAudioData() { return true; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly List<(string name, string method, float delay)> events = new List<(string, string, float)>();
        public float speed = 1f;

        /// <summary>Host: when the animator gets this trigger, bool, state (or "enable"), `method` is sent to its object after `delay` s.</summary>
        public void addEvent(string name, string method, float delay) { events.Add((name, method, delay)); }

        internal void fire(string name)
        {
            foreach (var e in events)
                if (e.name == name)
                {
                    GameObject go = gameObject;
                    string method = e.method;
                    EngineHost.schedule(Time.time + e.delay, () => { if (go != null && go.activeInHierarchy) go.SendMessage(method); });
                }
        }

        static readonly Dictionary<int, string> hashes = new Dictionary<int, string>();
        public static int StringToHash(string name)
        {
            // The id comes from .NET's string hash, which can change from one run to the next,
            // unlike Unity, whose StringToHash gives the same id for a name in every run; an id is
            // only good within the run that made it.
            int h = name.GetHashCode(System.StringComparison.Ordinal);
            hashes[h] = name;
            return h;
        }
        static string nameOf(int id) { return hashes.TryGetValue(id, out string n) ? n : id.ToString(); }
        public void SetTrigger(int id) { SetTrigger(nameOf(id)); }
        public void SetBool(int id, bool value) { SetBool(nameOf(id), value); }
        public bool GetBool(int id) { return GetBool(nameOf(id)); }
        public void Play(int id) { Play(nameOf(id)); }
        public void SetTrigger(string name) { parameters[name] = true; fire(name); }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; fire(name); }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void Play(string stateName) { fire(stateName); }
        /// <summary>
        /// The layer and normalizedTime are ignored here, whereas Unity starts the state on that
        /// layer at that point of its clip.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2f * orthographicSize, v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2f * orthographicSize) + 0.5f, w.z - p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual bool overlaps(Collider2D other) { return false; }
        internal virtual Rect bounds2D { get { Vector3 p = transform.position; return new Rect(p.x + offset.x, p.y + offset.y, 0, 0); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Rect bounds2D
        {
            get
            {
                Vector3 p = transform.position;
                Vector3 s = transform.localScale;
                float w = size.x * s.x, h = size.y * s.y;
                return new Rect(p.x + offset.x - w / 2, p.y + offset.y - h / 2, w, h);
            }
        }
        internal override bool overlaps(Collider2D other)
        {
            // Only two boxes can touch in this stub, and rotation is ignored; Unity also tests
            // edges and other shapes, and rotated boxes.
            if (!(other is BoxCollider2D)) return false;
            Rect a = bounds2D, b = other.bounds2D;
            return a.x <= b.x + b.width && b.x <= a.x + a.width && a.y <= b.y + b.height && b.y <= a.y + a.height;
        }
    }

    /// <summary>An edge: kept for the scripts that read it; it takes no part in the plain overlaps.</summary>
    public class EdgeCollider2D : Collider2D
    {
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    /// <summary>No forces or pushing: the body type and velocity are only kept.</summary>
    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        /// <summary>
        /// The force is dropped here, whereas Unity's AddForce changes the body's velocity.
        /// </summary>
        public void AddForce(Vector2 force) { }
    }

    public class Collision2D
    {
        public Collider2D collider { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Collision2D(Collider2D other) { collider = other; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        float playEnd;
        /// <summary>Playing until Stop, or until the clip's length has passed when it does not loop.</summary>
        public bool isPlaying { get { return playing && (loop || clip == null || Time.time < playEnd); } private set { playing = value; } }

        public void Play()
        {
            isPlaying = true;
            playEnd = Time.time + (clip == null ? 0f : clip.length);
            EngineHost.log("sound: " + (clip == null ? "(none)" : clip.name) + " [" + name + "]");
        }
        public void Stop()
        {
            if (isPlaying) EngineHost.log("sound stop: " + (clip == null ? "(none)" : clip.name) + " [" + name + "]");
            playing = false;
        }
    }
}
