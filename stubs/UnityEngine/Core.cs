// Stand-in for UnityEngine's value types, static services (Time, Debug, Random, Resources, Screen),
// inspector attributes and the plain components the game uses (sprites, animator, colliders,
// character controller, rect transform, audio). Each holds its values and does no rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Each of these writes one plain line to standard output with no level marker, unlike
        /// Unity's console, which marks warnings and exceptions.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Engine.resources.TryGetValue(path, out var asset) ? asset as T : null;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here, whereas Unity reports the real screen size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var value) && value;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public bool isTrigger;
        public Vector3 center, size = Vector3.one;

        internal bool Contains(Vector3 point)
        {
            var middle = transform.position + center;
            return Math.Abs(point.x - middle.x) <= size.x / 2 && Math.Abs(point.y - middle.y) <= size.y / 2
                && Math.Abs(point.z - middle.z) <= size.z / 2;
        }
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Moves by the full motion with no collision, slope or step handling, unlike Unity's
        /// CharacterController.
        /// </summary>
        public void Move(Vector3 motion) => transform.position += motion;
    }

    public class RectTransform : Component
    {
        public Vector2 anchorMin, anchorMax, pivot, anchoredPosition, sizeDelta;
        public Vector3 anchoredPosition3D, localScale;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        private float end;
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying => clip != null && Time.time < end;

        public void PlayOneShot(AudioClip oneShot)
        {
            // Unity's PlayOneShot leaves clip as it is, but this stores the one-shot in clip, and
            // no sound is made.
            clip = oneShot;
            end = Time.time + oneShot.length;
        }

        public void Stop() => end = Time.time;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        private readonly AudioMixerGroup[] groups;
        public AudioMixer(params string[] groupNames) => groups = groupNames.Select(n => new AudioMixerGroup { name = n }).ToArray();
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.Where(g => g.name.StartsWith(subPath)).ToArray();
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)] public class FormerlySerializedAs : Attribute { public FormerlySerializedAs(string oldName) { } }
}
