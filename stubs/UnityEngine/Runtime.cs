// Stand-in for Unity: time, logging, application, prefs, input, screen, camera, renderers,
// animator and audio. No rendering and no sound device: what plays is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_time;
        internal static float s_deltaTime;
        internal static bool s_inFixedStep;

        public static float time => s_time;
        public static float deltaTime => s_inFixedStep ? fixedDeltaTime : s_deltaTime;
        /// <summary>
        /// Fixed at 0.02 and read-only here; in Unity the fixed step defaults to 0.02 but can be
        /// set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.WriteLine("[exception] " + exception);
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static string persistentDataPath => Directory.CreateDirectory(Engine.PersistentDataPath).FullName;
        public static void Quit() => Engine.QuitRequested = true;
    }

    /// <summary>Floats kept in a file under the persistent data path; a missing key reads 0.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, float> Load()
        {
            var prefs = new Dictionary<string, float>();
            if (!File.Exists(FilePath)) return prefs;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                int eq = line.LastIndexOf('=');
                if (eq > 0) prefs[line.Substring(0, eq)] = float.Parse(line.Substring(eq + 1), CultureInfo.InvariantCulture);
            }
            return prefs;
        }

        public static bool HasKey(string key) => Load().ContainsKey(key);
        public static float GetFloat(string key) => Load().TryGetValue(key, out var v) ? v : 0f;

        /// <summary>
        /// Every call rewrites the file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit. The "R" format lets each float parse back exactly.
        /// </summary>
        public static void SetFloat(string key, float value)
        {
            var prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value.ToString("R", CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>The legacy input; the start sets it from the player's typed commands.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// An axis that was never set reads 0 here, unlike Unity, which throws for an axis not set
        /// up in its input manager.
        /// </summary>
        public static float GetAxisRaw(string axisName) => s_axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static void SetAxis(string axisName, float value) => s_axes[axisName] = value;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    /// <summary>An orthographic camera looking down +z.</summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField] float _orthographicSize = 5f;

        public float orthographicSize { get => _orthographicSize; set => _orthographicSize = value; }
        public float aspect => Screen.width / (float)Screen.height;

        public static Camera main =>
            Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>
        /// Only the camera's position is used, while Unity also applies its rotation. With size 5
        /// and aspect 16/9, a point 5 units above the camera gives viewport y = 5 / 10 + 0.5 = 1.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) / (2f * _orthographicSize * aspect) + 0.5f,
                (position.y - p.y) / (2f * _orthographicSize) + 0.5f, position.z - p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - 0.5f) * 2f * _orthographicSize * aspect,
                p.y + (position.y - 0.5f) * 2f * _orthographicSize, p.z + position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
    }

    public class Renderer : Component
    {
        [SerializeField] bool _enabled = true;

        public bool enabled { get => _enabled; set => _enabled = value; }
        public Material material { get; set; }

        /// <summary>True while the object is inside the main camera's view.</summary>
        public bool isVisible
        {
            get
            {
                var cam = Camera.main;
                // Unity tests the renderer's bounds against every camera, the scene view included.
                // This tests only the transform's position against the main camera, so an object
                // half on screen can read false.
                if (!_enabled || cam == null || !gameObject.activeInHierarchy) return false;
                Vector3 v = cam.WorldToViewportPoint(transform.position);
                return v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite _sprite;
        [SerializeField] Color _color = Color.white;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public Color color { get => _color; set => _color = value; }
        public bool flipX { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];

        public bool useWorldSpace { get; set; }
        public bool loop { get; set; }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public float widthMultiplier { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, value);
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }

    public class Material : Object
    {
        public Material(Shader shader) { name = shader?.name; }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a name it doesn't know; this always gives a new shader with that
        /// name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>Placeholder art: a sprite is only its name.</summary>
    public sealed class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public sealed class ParticleSystem : Component
    {
        public void Play() { }
    }

    /// <summary>A 3D collider; the 2D game only switches it on and off.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string Name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => Name == name;
    }

    /// <summary>
    /// Parameters and states as the scene gives them: the first state is the resting one; a state
    /// with an entry bool is entered from it while that bool is set, plays its length, fires its
    /// events (methods called by name on the animator's object) and returns to rest.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        [Serializable]
        public class State
        {
            public string name;
            public float length = 1f;
            public string enterBool;
            public List<float> eventTimes = new List<float>();
            public List<string> eventFunctions = new List<string>();
        }

        [SerializeField] List<State> _states = new List<State>();
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        State _current;
        float _time;

        public void AddState(string stateName, float length, string enterBool = null, float eventTime = 0f, string eventFunction = null)
        {
            var state = new State { name = stateName, length = length, enterBool = enterBool };
            if (eventFunction != null)
            {
                state.eventTimes.Add(eventTime);
                state.eventFunctions.Add(eventFunction);
            }
            _states.Add(state);
        }

        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;
        /// <summary>
        /// Floats are stored, but no state reads them, unlike Unity, where they can drive
        /// transitions and blends.
        /// </summary>
        public void SetFloat(string name, float value) => _floats[name] = value;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            var state = _states.FirstOrDefault(s => s.name == stateName);
            if (state == null) return;
            _current = state;
            _time = normalizedTime * state.length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _current == null
            ? new AnimatorStateInfo()
            : new AnimatorStateInfo { Name = _current.name, normalizedTime = _time / _current.length };

        internal void Tick(float dt)
        {
            if (_states.Count == 0) return;
            var rest = _states[0];
            if (_current == null || (_current != rest && _time >= _current.length))
            {
                _current = rest;
                _time = 0f;
            }
            if (_current == rest)
            {
                var next = _states.Skip(1).FirstOrDefault(s => s.enterBool != null && GetBool(s.enterBool));
                if (next != null)
                {
                    _current = next;
                    _time = 0f;
                }
            }
            float before = _time;
            _time += dt;
            var state = _current;
            for (int i = 0; i < state.eventTimes.Count; i++)
                if (state.eventTimes[i] >= before && state.eventTimes[i] < _time)
                    Engine.SendMessage(gameObject, state.eventFunctions[i]);
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = lengthSamples / (float)frequency };
    }

    /// <summary>Prints a line when it plays; plays until stopped or, unless looping, until its clip ends.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip _clip;
        [SerializeField] Audio.AudioMixerGroup _group;
        [SerializeField] bool _loop;
        [SerializeField] float _volume = 1f;
        bool _playing;
        float _startedAt;

        public AudioClip clip { get => _clip; set => _clip = value; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get => _group; set => _group = value; }
        public bool loop { get => _loop; set => _loop = value; }
        public float volume { get => _volume; set => _volume = value; }
        public bool playOnAwake { get; set; }
        public float spatialBlend { get; set; }
        /// <summary>
        /// A plain stored value that never advances while playing, unlike Unity's; isPlaying treats
        /// it as the offset the clip started from.
        /// </summary>
        public float time { get; set; }

        public bool isPlaying =>
            _playing && _clip != null && (_loop || Engine.RealTime - _startedAt < _clip.length - time);

        public void Play()
        {
            _playing = true;
            _startedAt = Engine.RealTime;
            if (_clip != null) Console.WriteLine($"[sound] {_clip.name} ({(_group != null ? _group.name : "no group")})");
        }

        public void Stop() => _playing = false;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Holds its exposed parameters in dB; SetFloat refuses a name it doesn't expose.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _exposed = new Dictionary<string, float>();

        public AudioMixer(params string[] exposedParameters)
        {
            foreach (var p in exposedParameters) _exposed[p] = 0f;
        }

        public bool SetFloat(string name, float value)
        {
            if (!_exposed.ContainsKey(name)) return false;
            _exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _exposed.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(string name) { this.name = name; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Light2D : MonoBehaviour
    {
        public Color color { get; set; }
    }
}
