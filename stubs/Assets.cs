// Stand-in for the Unity engine (UnityEngine, UnityEngine.Video, UnityEngine.Rendering,
// UnityEngine.SceneManagement) and for the sprite packer (SimpleSpritePacker): assets and the components
// that would draw, animate or play them. Nothing is rendered, decoded or heard; the components keep their
// state only. The asset constructors marked "host API" are for placeholder art.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        // Host API: a blank placeholder sprite of the given size in pixels, pivot at its centre.
        public Sprite(string name, float width = 100f, float height = 100f)
        {
            this.name = name;
            rect = new Rect(0f, 0f, width, height);
            pivot = new Vector2(width / 2f, height / 2f);
        }

        public Rect rect { get; }
        // In pixels.
        public Vector2 pivot { get; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
    }

    public sealed class Font : Object
    {
        // Host API.
        public Font(string name) { this.name = name; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

        // Host API: the shader name becomes the material's name.
        public Material(string shaderName) { name = shaderName; }

        public Material(Material source)
        {
            name = source.name;
            _ints = new Dictionary<string, int>(source._ints);
            _offsets = new Dictionary<string, Vector2>(source._offsets);
        }

        public void SetInt(string name, int value) => _ints[name] = value;
        public int GetInt(string name) => _ints.TryGetValue(name, out var v) ? v : 0;
        public void SetTextureOffset(string name, Vector2 value) => _offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => _offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
    }

    public class Renderer : Component
    {
        // Each renderer starts with a default material of its own, so it is never null.
        [SerializeField] Material m_Material = new Material("Sprites-Default");

        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
    }

    public sealed class SpriteRenderer : Renderer { }

    public class Animator : Behaviour
    {
        // Stand-in only: the last state passed to Play, and its normalized time.
        public string playedState { get; private set; }
        public float playedNormalizedTime { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            playedState = stateName;
            playedNormalizedTime = normalizedTime;
        }
    }

    public sealed class CanvasGroup : Component
    {
        [SerializeField] float m_Alpha = 1f;

        public float alpha { get => m_Alpha; set => m_Alpha = value; }
    }

    public sealed class AudioClip : Object
    {
        // Host API.
        public AudioClip(string name) { this.name = name; }
    }

    // isPlaying stays true from Play() until Stop(): clips have no length here.
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            isPlaying = m_Clip != null;
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip)
        {
            if (!isActiveAndEnabled) Debug.LogWarning("Can not play a disabled audio source");
        }

        internal override void OnEngineDisable() => isPlaying = false;
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        // Host API.
        public VideoClip(string name) { this.name = name; }
    }

    // No decoding: while playing a clip on an active object, frame goes up by one each frame and time by
    // the unscaled frame time. It plays from being enabled (Unity's play-on-awake) or Play() until Stop()
    // or until it is disabled or deactivated (which also rewinds it). A new clip starts at frame -1, time 0.
    public sealed class VideoPlayer : Behaviour
    {
        [SerializeField] VideoClip m_Clip;
        bool _playing;

        public VideoClip clip
        {
            get => m_Clip;
            set
            {
                if (m_Clip == value) return;
                m_Clip = value;
                frame = -1;
                time = 0;
            }
        }

        public double time { get; set; }
        public long frame { get; private set; } = -1;
        public bool isPlaying => _playing && m_Clip != null && isActiveAndEnabled;

        public void Play()
        {
            if (isActiveAndEnabled) _playing = true;
        }

        public void Stop()
        {
            _playing = false;
            frame = -1;
            time = 0;
        }

        internal override void OnEngineEnable() => _playing = true;
        internal override void OnEngineDisable() => Stop();

        internal void Tick(float unscaledDelta)
        {
            if (!isPlaying) return;
            frame++;
            time += unscaledDelta;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        Disabled = 0,
        Never = 1,
        Less = 2,
        Equal = 3,
        LessEqual = 4,
        Greater = 5,
        NotEqual = 6,
        GreaterEqual = 7,
        Always = 8,
    }
}

namespace UnityEngine.SceneManagement
{
    // Placeholder so that `using UnityEngine.SceneManagement;` resolves; no scene management is used.
    public static class SceneManager { }
}

namespace SimpleSpritePacker
{
    [System.Serializable]
    public class SPSpriteInfo { }
}
