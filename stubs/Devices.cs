// Stand-in for Unity 4's devices (UnityEngine), not Unity itself: no renderer, audio device or
// particles. What a player would see or hear of them is printed: each clip that starts playing
// and each line that a GUIText gains.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public float pitch = 1;

        public void PlayDelayed(float delay)
        {
            Player.Print("sound: " + clip.name + (delay > 0 ? " in " + delay + "s" : "") + (loop ? ", looped" : ""));
        }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;

        public void Play() { }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
    }

    public class Texture : Object { }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = new Vector2(1, 1);

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            if (propertyName == "_MainTex") mainTextureOffset = offset;
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class GUIText : Behaviour
    {
        string shown = "";

        public string text
        {
            get => shown;
            set
            {
                // What is added at the end is new; text scrolled off the top is not.
                string gained = value.StartsWith(shown) ? value.Substring(shown.Length) : shown.EndsWith(value) ? "" : value;
                shown = value;
                if (gained.Length > 0)
                    foreach (var line in gained.TrimEnd('\n').Split('\n'))
                        Player.Print(name + "> " + line);
            }
        }
    }

    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Color color;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Camera : Behaviour
    {
        // The camera of the active object tagged MainCamera.
        public static Camera main => Player.scene.Find(go => go.tag == "MainCamera" && go.activeInHierarchy)?.GetComponent<Camera>();
    }

    public class AnimationCurve
    {
        readonly float timeStart, valueStart, timeEnd, valueEnd;

        AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            this.timeStart = timeStart; this.valueStart = valueStart; this.timeEnd = timeEnd; this.valueEnd = valueEnd;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);
        }
    }
}
