// Stand-in for Unity's engine (UnityEngine): built-in components (Camera, colliders, CharacterController, Renderer, Rigidbody, Animation, audio) and assets (Texture, Material, clips, ScriptableObject, GUISkin).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [field: SerializeField] public float fieldOfView { get; set; } = 60f;
        [field: SerializeField] public float depth { get; set; }

        // Perspective projection onto the Screen; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Unity maps onto the camera's own pixel rect; this stub always uses the whole Screen.
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = Mathf.Abs(v.z) * (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float w = h * Screen.width / Screen.height;
            if (h == 0f) return new Vector3(Screen.width / 2f, Screen.height / 2f, v.z);
            return new Vector3((v.x / w + 1f) / 2f * Screen.width, (v.y / h + 1f) / 2f * Screen.height, v.z);
        }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
    }

    // Move moves the transform by the motion and stops on the top of a non-trigger BoxCollider below; nothing else blocks it.
    public class CharacterController : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float height { get; set; } = 2f;
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            float bottom = transform.TransformPoint(center).y - height / 2f;
            transform.position += motion;
            float? ground = motion.y <= 0f ? Physics.Ground(this, bottom, bottom + motion.y) : null;
            isGrounded = ground != null;
            if (isGrounded)
                transform.position += Vector3.up * (ground.Value - (bottom + motion.y));
            velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public Material sharedMaterial { get; set; }
        Material instance;

        // Like Unity: reading material makes this renderer's own copy of the shared one.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && instance != sharedMaterial)
                {
                    instance = new Material(sharedMaterial);
                    instance.name = sharedMaterial.name + " (Instance)";
                    sharedMaterial = instance;
                }
                return instance;
            }
            set { instance = value; sharedMaterial = value; }
        }
    }

    public class Rigidbody : Component
    {
        [field: SerializeField] public bool isKinematic { get; set; }
        [field: SerializeField] public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            // velocity changes at once here and nothing in this stub moves the body by it; Unity
            // applies added forces during the next physics step.
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } // setter stand-in only: the host gives clips their length
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float weight { get; set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
    }

    // Holds named clips and their states; it does not advance time.
    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] List<AnimationClip> clipList = new List<AnimationClip>();
        [SerializeField] List<string> clipNames = new List<string>();
        [field: SerializeField] public AnimationClip clip { get; set; }
        WrapMode mode;
        Dictionary<string, AnimationState> stateMap;

        public WrapMode wrapMode
        {
            get { return mode; }
            set { mode = value; foreach (AnimationState s in States.Values) s.wrapMode = value; }
        }

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (stateMap == null)
                {
                    stateMap = new Dictionary<string, AnimationState>();
                    for (int i = 0; i < clipList.Count; i++)
                        stateMap[clipNames[i]] = new AnimationState { name = clipNames[i], clip = clipList[i], wrapMode = mode };
                }
                return stateMap;
            }
        }

        public AnimationState this[string name] { get { return States.TryGetValue(name, out AnimationState s) ? s : null; } }
        public bool isPlaying { get { return States.Values.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { return this[name]?.enabled == true; }
        public IEnumerator GetEnumerator() { return States.Values.ToList().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            clipList.Add(clip);
            clipNames.Add(newName);
            States[newName] = new AnimationState { name = newName, clip = clip, wrapMode = mode };
            if (this.clip == null) this.clip = clip;
        }

        public bool Play() { return clip != null && Play(States.FirstOrDefault(kv => kv.Value.clip == clip).Key ?? ""); }
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in States.Values) if (s != state) { s.enabled = false; s.time = 0f; }
            state.enabled = true;
            state.weight = 1f;
            return true;
        }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
        public void Rewind() { foreach (AnimationState s in States.Values) s.time = 0f; }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Stop() { foreach (AnimationState s in States.Values) { s.enabled = false; s.time = 0f; } }
    }

    public class AudioClip : Object
    {
        public float length { get; set; } // setter stand-in only
    }

    // Plays nothing; isPlaying lasts the clip's length (in unscaled time) or until Stop, longer when looping.
    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        float endsAt = -1f;
        bool looping;

        public bool isPlaying { get { return looping || Time.realtimeSinceStartup < endsAt; } }
        public void Play()
        {
            if (clip == null) return;
            looping = loop;
            endsAt = Time.realtimeSinceStartup + clip.length;
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) endsAt = Mathf.Max(endsAt, Time.realtimeSinceStartup + clip.length);
        }
        public void Stop() { looping = false; endsAt = -1f; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        [field: SerializeField] public Texture mainTexture { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;

        /// <summary>
        /// Unity's Material(string) takes shader source; here the string only becomes the name.
        /// </summary>
        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            // Unity's copy also takes the shader and every other property; this one copies only
            // these three.
            name = source.name;
            mainTexture = source.mainTexture;
            color = source.color;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Unity's CreateInstance also runs the new object's Awake and OnEnable; this stub only
        /// calls the constructor, so T needs a public parameterless one.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }
}
