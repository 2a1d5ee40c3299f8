// A plain stand-in for Unity's engine API, written for these scripts: camera, rendering, lights,
// sound, animation and GUI. Not Unity's code. Nothing is drawn and nothing is heard: these hold
// what the scripts set and keep the times that the scripts wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get { return (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).CompareTag("MainCamera")); }
        }

        private float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
        private float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 p)
        {
            var local = new Vector3((p.x / Screen.width * 2 - 1) * TanHalf * Aspect, (p.y / Screen.height * 2 - 1) * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            if (Math.Abs(local.z) < 1e-6f) local.z = 1e-6f;
            return new Vector3((local.x / (local.z * TanHalf * Aspect) + 1) / 2 * Screen.width, (local.y / (local.z * TanHalf) + 1) / 2 * Screen.height, local.z);
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string property, float value) { floats[property] = value; }
        public float GetFloat(string property) { float v; return floats.TryGetValue(property, out v) ? v : 0; }
    }

    public class Texture : Object { }
    public class MovieTexture : Texture { }
    public class Font : Object { }

    public class Renderer : Component
    {
        public bool enabled = true, castShadows = true;
        public Material material, sharedMaterial;

        // Seen while enabled on an active object whose position lies in the main camera's view.
        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                if (!enabled || !gameObject.active || cam == null) return false;
                Vector3 s = cam.WorldToScreenPoint(transform.position);
                return s.z > 0 && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        private float lightIntensity = 1;
        public Color color = Color.white;
        public float range = 10, shadowStrength = 1;
        public LightShadows shadows;
        public float intensity { get { return lightIntensity; } set { lightIntensity = Math.Max(0, value); } }
    }

    public static class RenderSettings
    {
        public static Color ambientLight, fogColor;
        public static float fogDensity;
    }

    public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

    public static class QualitySettings
    {
        public static QualityLevel currentLevel = QualityLevel.Good;
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class ParticleEmitter : Behaviour { }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        private float playedAt = float.NegativeInfinity;

        public void Play() { playedAt = Time.time; }
        public void Stop() { playedAt = float.NegativeInfinity; }
        /// <summary>
        /// Playing ends one clip length after Play by the game clock, whatever the pitch, unlike
        /// Unity, where pitch sets the playback speed and so how long the sound lasts.
        /// </summary>
        public bool isPlaying { get { return clip != null && Time.time < playedAt + clip.length; } }

        // A playing one-shot object that goes when the clip ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip != null ? clip.length : 0);
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public float speed = 1;
    }

    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> states = new List<AnimationState>();
        private AnimationClip current;
        private float playedAt = float.NegativeInfinity;

        public AnimationClip clip
        {
            get { return current; }
            set
            {
                current = value;
                if (value != null && !states.Any(s => s.clip == value)) states.Add(new AnimationState { clip = value });
            }
        }

        public void Play() { playedAt = Time.time; }
        /// <summary>
        /// Playing ends one clip length after Play whatever the state's speed or wrap mode, unlike
        /// Unity, where speed stretches the time and a looping clip keeps playing.
        /// </summary>
        public bool isPlaying { get { return clip != null && Time.time < playedAt + clip.length; } }
        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        private readonly Keyframe[] keys;

        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }

        // The number of keys, and each key by its index.
        public int length { get { return keys.Length; } }
        public Keyframe this[int index] { get { return keys[index]; } }

        /// <summary>
        /// Between keys the value follows a straight line between the two neighbours, with no
        /// tangents, unlike Unity, which uses smooth Hermite curves; with keys (0,0) and (2,4) a
        /// time of 1 gives 2 here. Before the first key and after the last, the end value is held.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }

    public enum TextAlignment { Left, Center, Right }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIText : Behaviour
    {
        public string text = "";
        public TextAlignment alignment;
        public TextAnchor anchor;
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public float lineSpacing = 1, tabSize = 4;
        public Vector2 pixelOffset;
    }

    public static class GUI
    {
        // What the scripts drew in this frame's OnGUI, for the host to read back.
        public static readonly List<Texture> drawnTextures = new List<Texture>();
        public static readonly List<Rect> drawnRects = new List<Rect>();

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { drawnTextures.Add(image); drawnRects.Add(position); }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
