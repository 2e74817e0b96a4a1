// A stand-in for the Unity engine: renderers, materials, lights, lines, particles, animators, sound
// and UI. They keep the values set on them; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Color color = new Color(1f, 1f, 1f, 1f);
        public Vector2 mainTextureOffset;

        public Material() { }

        internal Material(Material source)
        {
            color = source.color;
            mainTextureOffset = source.mainTextureOffset;
            foreach (KeyValuePair<string, float> f in source.floats) floats[f.Key] = f.Value;
        }

        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
    }

    public class Renderer : Component
    {
        bool isEnabled = true;
        Material[] shared = new Material[0];
        [NonSerialized] bool ownsMaterials;

        public bool enabled { get => isEnabled; set => isEnabled = value; }

        /// <summary>As in Unity, reading a renderer's materials gives it copies of its own.</summary>
        public Material[] materials
        {
            get
            {
                if (!ownsMaterials)
                {
                    shared = Array.ConvertAll(shared, m => new Material(m));
                    ownsMaterials = true;
                }
                return (Material[])shared.Clone();
            }
            set
            {
                shared = (Material[])value.Clone();
                ownsMaterials = true;
            }
        }

        public Material material
        {
            get
            {
                if (shared.Length == 0) shared = new[] { new Material() };
                return materials[0];
            }
            set => materials = new[] { value };
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];

        public float startWidth;

        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    public class Light : Behaviour
    {
        public float range;
        public float intensity;
        public Color color;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
    }

    public class ParticleSystem : Component
    {
        float lifetime = 1f, simulation = 1f, size = 1f, gravity;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public MainModule main => new MainModule(this);

        /// <summary>Writes through to its particle system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float startLifetimeMultiplier { get => system.lifetime; set => system.lifetime = value; }
            public float simulationSpeed { get => system.simulation; set => system.simulation = value; }
            public float startSizeMultiplier { get => system.size; set => system.size = value; }
            public float startSize { get => system.size; set => system.size = value; }
            public float gravityModifier { get => system.gravity; set => system.gravity = value; }
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only sets isPlaying, which stays true until Stop. In Unity a non-looping clip stops
        /// on its own and isPlaying turns false at its end.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic { }

    public class Slider : Behaviour
    {
        float current;

        /// <summary>
        /// Changing maxValue leaves the current value unclamped in this stub, while Unity's slider
        /// clamps its value again whenever maxValue changes.
        /// </summary>
        public float maxValue = 1f;

        /// <summary>Held between 0 and maxValue, as Unity's slider holds it.</summary>
        public float value { get => current; set => current = Mathf.Clamp(value, 0f, maxValue); }
    }
}
