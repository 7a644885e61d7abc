// Plain stand-in for Unity's UnityEngine (renderers, camera, sound, effects), written for this project: only the members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public Vector2 size = Vector2.one;
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
        public Material material = new Material();
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>
        /// Writes a console line naming the clip instead of playing sound.
        /// </summary>
        public void Play() => Console.WriteLine("sound " + (clip ? clip.name : "none"));
    }

    public class ParticleSystem : Component
    {
        public void Play() => Console.WriteLine("effect " + gameObject.name);
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
            Console.WriteLine("anim " + gameObject.name + " " + name + "=" + (value ? "true" : "false"));
        }

        public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;

        public void SetTrigger(string name) => Console.WriteLine("anim " + gameObject.name + " " + name);
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        /// <summary>
        /// Interpolates linearly between neighbouring keys and holds the end values beyond them,
        /// whereas Unity evaluates a Hermite curve from each key's tangents.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t <= b.time) return b.time > a.time ? a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time) : b.value;
            }
            return keys[keys.Length - 1].value;
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
