// Stand-in for the Unity engine (UnityEngine): cameras, renderers, particles, physics, audio and
// animation. They only hold their state; nothing is drawn, simulated or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => Engine.Components.OfType<Camera>()
            .FirstOrDefault(c => c._enabledState && c.CompareTag("MainCamera"));
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    /// <summary>A blank placeholder sprite of a given size in world units.</summary>
    public class Sprite : Object
    {
        public Bounds bounds;
        public static Sprite Create(string name, float width, float height) =>
            new Sprite { name = name, bounds = new Bounds { size = new Vector3(width, height, 0) } };
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Component
    {
        public Color startColor = Color.white;
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private bool _isPlaying;
        [SerializeField] private MinMaxGradient _startColor = new MinMaxGradient { color = Color.white };
        [SerializeField] private MinMaxCurve _startRotation;
        [SerializeField] private bool _emissionEnabled = true;

        public bool isPlaying => _isPlaying;
        public MainModule main => new MainModule { _system = this };
        public EmissionModule emission => new EmissionModule { _system = this };
        public void Play() => _isPlaying = true;
        public void Stop() => _isPlaying = false;
        public void Clear() { }

        public struct MainModule
        {
            internal ParticleSystem _system;
            public MinMaxGradient startColor { get => _system._startColor; set => _system._startColor = value; }
            public MinMaxCurve startRotation { get => _system._startRotation; set => _system._startRotation = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem _system;
            public bool enabled { get => _system._emissionEnabled; set => _system._emissionEnabled = value; }
        }

        public struct MinMaxGradient
        {
            public Color color;
        }

        public struct MinMaxCurve
        {
            public float constant;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    /// <summary>Overlaps another when the centres are closer than the sum of radius × |x scale|.</summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    /// <summary>A named placeholder clip of a given length; it holds no samples.</summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        private float _startTime = float.NegativeInfinity;

        /// <summary>True from Play until the clip's length has passed in unscaled time, or for good when looping.</summary>
        public bool isPlaying => clip && (loop ? _startTime >= 0 : Time.unscaledTime - _startTime < clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)));

        public void Play() => _startTime = Time.unscaledTime;
        public void Stop() => _startTime = float.NegativeInfinity;
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length = 1;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        public float normalizedTime;
        public WrapMode wrapMode;
    }

    /// <summary>Holds the playing flag and the clip's state; the host reads it.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public bool isPlaying { get; private set; }
        public AnimationState this[string name] => _states.TryGetValue(name, out var s) ? s
            : clip && clip.name == name ? _states[name] = new AnimationState { wrapMode = clip.wrapMode } : null;

        public bool Play() => isPlaying = clip;
        public void Stop() => isPlaying = false;
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Linear between its keys, flat beyond them; an empty curve is 0.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>A colour at each end, linear between them; white by default.</summary>
    public class Gradient
    {
        public Color startColor = Color.white, endColor = Color.white;
        public Color Evaluate(float time) => Color.Lerp(startColor, endColor, time);
    }
}
