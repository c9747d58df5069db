// Stand-in for Unity 4's engine (UnityEngine), not Unity itself: objects, components and the
// scene's hierarchy, as plain as the game's scripts allow.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        internal virtual bool alive => !destroyed;

        // A destroyed object is false, as in Unity.
        public static implicit operator bool(Object o) => o != null && o.alive;

        /// <summary>
        /// Only a GameObject can be cloned here; any other Object throws InvalidCastException,
        /// unlike Unity, which also clones components.
        /// </summary>
        public static Object Instantiate(Object original) => Player.Clone((GameObject)original);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Player.Clone((GameObject)original, position, rotation);
        }

        // Removed at the end of this frame, or once the delay has passed.
        public static void Destroy(Object obj, float t = 0) => Player.Destroy(obj, t);

        internal Object Copy() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;

        public string tag = "Untagged";

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            Player.scene.Add(this);
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = Attach(new T());
            Player.Wake(this);
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var c in components)
                if (c is T t) return t;
            return null;
        }

        // Active only when it and all its parents are.
        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Player.Wake(this);
        }

        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Renderer renderer => GetComponent<Renderer>();
        public AudioSource audio => GetComponent<AudioSource>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
        public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();
        public GUITexture guiTexture => GetComponent<GUITexture>();

        // By name, or by a path such as "Hud/Inventory/1"; active objects only.
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            foreach (var go in Player.scene)
            {
                if (!go.activeInHierarchy) continue;
                var t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
                if (i < 0) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal override bool alive => !destroyed && gameObject.alive;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public Collider collider => gameObject.collider;
        public Rigidbody rigidbody => gameObject.rigidbody;
        public ParticleSystem particleSystem => gameObject.particleSystem;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        /// <summary>
        /// A world rotation stored on its own: turning a parent doesn't turn its children here,
        /// unlike Unity.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // Children move with their parent.
        public Vector3 position
        {
            // Only the parent's position is added; its rotation and scale are ignored, unlike
            // Unity, which applies both to localPosition.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Vector3 right => rotation * new Vector3(1, 0, 0);

        // Keeps the world position, as Unity does.
        public Transform parent
        {
            get => _parent;
            set
            {
                var p = position;
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
                position = p;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        // Finds inactive children too.
        public Transform FindChild(string name) => children.Find(c => c.name == name);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so AddComponent adds no required component here, unlike Unity.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}
