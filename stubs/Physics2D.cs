// Stand-in for the Unity engine (UnityEngine): 2D physics as far as the rocket minigame needs it.
// Each fixed step moves every Rigidbody2D on an active object by velocity * fixedDeltaTime (no gravity,
// no collision response), then finds overlapping colliders: axis-aligned boxes and circles centred at
// their transform's world position plus offset (rotation and scale ignored). Every collider counts as a
// trigger. A pair that starts overlapping sends OnTriggerEnter2D(other) once to the MonoBehaviours on each
// collider's own GameObject; it fires again only after the pair stopped overlapping (or a collider was
// disabled or deactivated). A collider belongs to the Rigidbody2D on its object or nearest ancestor;
// pairs where neither collider has one, or both share one, are skipped.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] Vector2 m_Offset;

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        internal Vector2 Center
        {
            get
            {
                var p = transform.position;
                return new Vector2(p.x + m_Offset.x, p.y + m_Offset.y);
            }
        }

        internal Rigidbody2D AttachedBody()
        {
            for (var t = transform; t != null; t = t._parent)
            {
                var rb = t.gameObject.GetComponent<Rigidbody2D>();
                if (rb != null) return rb;
            }
            return null;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size { get => m_Size; set => m_Size = value; }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }
    }

    internal static class Physics2DWorld
    {
        static HashSet<(int, int)> s_contacts = new HashSet<(int, int)>();

        internal static void Reset() => s_contacts = new HashSet<(int, int)>();

        internal static void Step(float dt)
        {
            var colliders = new List<Collider2D>();
            foreach (var go in Engine.Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go._components)
                {
                    if (c is Rigidbody2D rb)
                    {
                        var v = rb.velocity;
                        if (v.x != 0f || v.y != 0f)
                        {
                            var p = go.transform.position;
                            go.transform.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
                        }
                    }
                }
            }
            foreach (var go in Engine.Objects)
                if (go.activeInHierarchy)
                    foreach (var c in go._components)
                        if (c is Collider2D col && col.enabled) colliders.Add(col);

            var bodies = new Rigidbody2D[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) bodies[i] = colliders[i].AttachedBody();

            var now = new HashSet<(int, int)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (bodies[i] == bodies[j]) continue;
                    var a = colliders[i];
                    var b = colliders[j];
                    if (!Overlap(a, b)) continue;
                    var key = a._id < b._id ? (a._id, b._id) : (b._id, a._id);
                    now.Add(key);
                    if (!s_contacts.Contains(key)) entered.Add((a, b));
                }
            s_contacts = now;

            foreach (var (a, b) in entered)
            {
                Deliver(a, b);
                Deliver(b, a);
            }
        }

        static void Deliver(Collider2D self, Collider2D other)
        {
            if (self._go == null) return;
            foreach (var c in self._go._components.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed) Engine.SendTrigger(mb, other);
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                Vector2 d = ca.Center - cb.Center;
                float r = ca.radius + cb.radius;
                return d.x * d.x + d.y * d.y < r * r;
            }
            if (a is BoxCollider2D ba && b is BoxCollider2D bb)
            {
                Vector2 d = ba.Center - bb.Center;
                return Math.Abs(d.x) < (ba.size.x + bb.size.x) / 2f && Math.Abs(d.y) < (ba.size.y + bb.size.y) / 2f;
            }
            var box = a as BoxCollider2D ?? b as BoxCollider2D;
            var circle = a as CircleCollider2D ?? b as CircleCollider2D;
            if (box == null || circle == null) return false;
            Vector2 bc = box.Center, cc = circle.Center;
            float hx = box.size.x / 2f, hy = box.size.y / 2f;
            float nx = Math.Clamp(cc.x, bc.x - hx, bc.x + hx);
            float ny = Math.Clamp(cc.y, bc.y - hy, bc.y + hy);
            float dx = cc.x - nx, dy = cc.y - ny;
            return dx * dx + dy * dy < circle.radius * circle.radius;
        }
    }
}
