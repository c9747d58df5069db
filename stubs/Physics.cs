// Stand-in for Unity 4's physics (UnityEngine), not PhysX: rigidbodies of mass 1 moved each fixed
// step, and axis-aligned boxes whose overlaps send the collision and trigger messages. Bodies pass
// through each other.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints { FreezePositionY = 4, FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        /// <summary>
        /// Read-only here, unlike Unity's Rigidbody.rotation, which can also be set.
        /// </summary>
        public Quaternion rotation => transform.rotation;

        // A force over one fixed step.
        public void AddForce(Vector3 force) => velocity += force * Player.step;
    }

    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class Collision
    {
        public GameObject gameObject;
        public Vector3 impactForceSum;
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }

        internal static void Clear()
        {
            ignored.Clear();
            touching.Clear();
        }

        static Rigidbody Body(Collider c)
        {
            for (var t = c.transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
            return null;
        }

        // Messages go to the object that holds the collider's body, else to the collider's own.
        static GameObject Owner(Collider c) => Body(c) ? Body(c).gameObject : c.gameObject;

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 d = a.transform.position + a.center - b.transform.position - b.center, s = (a.size + b.size) / 2;
            return Mathf.Abs(d.x) < s.x && Mathf.Abs(d.y) < s.y && Mathf.Abs(d.z) < s.z;
        }

        internal static void Step()
        {
            var active = Player.scene.Where(go => go.activeInHierarchy).ToList();
            foreach (var rb in active.SelectMany(go => go.components.OfType<Rigidbody>()))
            {
                var v = rb.velocity;
                if (rb.useGravity) v += gravity * Player.step;
                v *= Mathf.Clamp01(1 - rb.drag * Player.step);
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                rb.velocity = v;
                rb.transform.position += v * Player.step;
            }
            var boxes = active.SelectMany(go => go.components.OfType<BoxCollider>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    Rigidbody ra = Body(a), rb = Body(b);
                    if (ra == rb || ignored.Contains((a, b)) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    bool enter = !touching.Contains((a, b));
                    GameObject ga = Owner(a), gb = Owner(b);
                    if (a.isTrigger || b.isTrigger)
                    {
                        Player.Message(ga, enter ? "OnTriggerEnter" : "OnTriggerStay", b);
                        Player.Message(gb, enter ? "OnTriggerEnter" : "OnTriggerStay", a);
                        continue;
                    }
                    var impact = (ra ? ra.velocity : Vector3.zero) - (rb ? rb.velocity : Vector3.zero);
                    string message = enter ? "OnCollisionEnter" : "OnCollisionStay";
                    Player.Message(ga, message, new Collision { gameObject = gb, impactForceSum = impact });
                    Player.Message(gb, message, new Collision { gameObject = ga, impactForceSum = -impact });
                }
            // Only trigger pairs get an exit message: OnCollisionExit is never sent here, unlike
            // Unity.
            foreach (var (a, b) in touching.Except(now))
                if ((a.isTrigger || b.isTrigger) && a.alive && b.alive && a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                {
                    Player.Message(Owner(a), "OnTriggerExit", b);
                    Player.Message(Owner(b), "OnTriggerExit", a);
                }
            touching = now;
        }
    }
}
