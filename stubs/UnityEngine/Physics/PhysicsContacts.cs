// Physics stand-in: after each fixed step, finds which colliders touch and sends OnTriggerEnter/Stay/Exit and
// OnCollisionEnter/Stay/Exit to the MonoBehaviours (enabled or not) of both objects, as the engine does.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsContacts
    {
        class Pair
        {
            public long key;
            public bool trigger;
            public Collider a;
            public Collider b;
            public GameObject bodyA;
            public GameObject bodyB;
            public bool entered;
        }

        static List<Pair> s_Pairs = new List<Pair>();
        static Dictionary<long, Pair> s_ByKey = new Dictionary<long, Pair>();

        internal static void Clear()
        {
            s_Pairs.Clear();
            s_ByKey.Clear();
        }

        internal static void Step()
        {
            List<Collider> live = Physics.Candidates(Physics.AllLayers, QueryTriggerInteraction.Collide);
            List<Pair> current = new List<Pair>();
            Dictionary<long, Pair> byKey = new Dictionary<long, Pair>();
            Rigidbody.s_All.RemoveAll(r => r.m_Destroyed);
            foreach (Rigidbody body in Rigidbody.s_All)
            {
                if (!body.m_DetectCollisions || body.m_GameObject.m_IsPrefab || !body.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Collider a in body.GetComponentsInChildren<Collider>())
                {
                    if (!a.enabled || a.attachedRigidbody != body)
                    {
                        continue;
                    }
                    PhysicsShape sa;
                    if (!a.GetShape(out sa))
                    {
                        continue;
                    }
                    foreach (Collider b in live)
                    {
                        bool trigger = a.isTrigger || b.isTrigger;
                        // Collisions need a body that moves under physics: a kinematic one is met from the other side.
                        if (b == a || (!trigger && body.isKinematic))
                        {
                            continue;
                        }
                        long key = Key(a, b);
                        PhysicsShape sb;
                        if (byKey.ContainsKey(key) || Physics.GetIgnoreLayerCollision(a.m_GameObject.layer, b.m_GameObject.layer)
                            || !b.GetShape(out sb) || !ShapeQueries.Overlaps(sa, sb))
                        {
                            continue;
                        }
                        Rigidbody other = b.attachedRigidbody;
                        if (other == body || (other != null && !other.m_DetectCollisions))
                        {
                            continue;
                        }
                        Pair pair;
                        if (s_ByKey.TryGetValue(key, out pair) && pair.trigger == trigger)
                        {
                            pair.entered = false;
                        }
                        else
                        {
                            pair = new Pair();
                            pair.key = key;
                            pair.trigger = trigger;
                            // The trigger's side hears first.
                            bool swap = !a.isTrigger && b.isTrigger;
                            pair.a = swap ? b : a;
                            pair.b = swap ? a : b;
                            pair.bodyA = swap ? BodyObject(other) : body.m_GameObject;
                            pair.bodyB = swap ? body.m_GameObject : BodyObject(other);
                            pair.entered = true;
                        }
                        byKey[key] = pair;
                        current.Add(pair);
                    }
                }
            }
            List<Pair> previous = s_Pairs;
            s_Pairs = current;
            s_ByKey = byKey;
            foreach (Pair pair in previous)
            {
                Pair now;
                // A trigger pair whose collider was deactivated, disabled or destroyed ends with no exit, as in the engine.
                if ((!byKey.TryGetValue(pair.key, out now) || now != pair) && !(pair.trigger && (!pair.a.IsLive || !pair.b.IsLive)))
                {
                    Send(pair, pair.trigger ? "OnTriggerExit" : "OnCollisionExit");
                }
            }
            foreach (Pair pair in current)
            {
                if (pair.trigger)
                {
                    Send(pair, pair.entered ? "OnTriggerEnter" : "OnTriggerStay");
                }
                else
                {
                    Send(pair, pair.entered ? "OnCollisionEnter" : "OnCollisionStay");
                }
            }
        }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID();
            int y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        static GameObject BodyObject(Rigidbody body)
        {
            return body != null ? body.m_GameObject : null;
        }

        static void Send(Pair pair, string message)
        {
            if (pair.trigger)
            {
                Deliver(pair.a, pair.bodyA, message, pair.b);
                Deliver(pair.b, pair.bodyB, message, pair.a);
                return;
            }
            Vector3 point = Vector3.zero;
            Vector3 normal = Vector3.up;
            PhysicsShape sa, sb;
            if (pair.a.GetShape(out sa) && pair.b.GetShape(out sb))
            {
                ShapeQueries.Contact(sa, sb, out point, out normal);
            }
            // Each Collision here carries exactly one contact point, at the origin with an upward
            // normal when either shape is unavailable; Unity reports the contacts its solver
            // found, which can be several for one pair.
            Deliver(pair.a, pair.bodyA, message, new Collision(pair.b, new ContactPoint[] { new ContactPoint(point, normal, pair.a, pair.b) }));
            Deliver(pair.b, pair.bodyB, message, new Collision(pair.a, new ContactPoint[] { new ContactPoint(point, -normal, pair.b, pair.a) }));
        }

        // To the collider's object and, when it is another, the object of its Rigidbody.
        static void Deliver(Collider self, GameObject body, string message, object arg)
        {
            GameObject go = self.m_GameObject;
            DeliverTo(go, message, arg);
            if (!ReferenceEquals(body, null) && !ReferenceEquals(body, go))
            {
                DeliverTo(body, message, arg);
            }
        }

        static void DeliverTo(GameObject go, string message, object arg)
        {
            if (ReferenceEquals(go, null) || go.m_Destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Destroyed)
                {
                    Engine.CallMessage(c, message, arg);
                }
            }
        }
    }
}
