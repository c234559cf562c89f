// Plain stand-in for the Unity engine (the host, not rebuilt): 2D physics with boxes only, gravity, push-out
// from solid boxes, trigger enters and overlap queries. No rotation, no friction, no other shapes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        internal Vector2 Center => transform.position;
        internal virtual Vector2 Half => Vector2.zero;

        internal bool Overlaps(Collider2D other) =>
            Mathf.Abs(Center.x - other.Center.x) < Half.x + other.Half.x && Mathf.Abs(Center.y - other.Center.y) < Half.y + other.Half.y;

        internal float DistanceTo(Vector2 point)
        {
            var dx = Positive(Mathf.Abs(point.x - Center.x) - Half.x);
            var dy = Positive(Mathf.Abs(point.y - Center.y) - Half.y);
            return new Vector2(dx, dy).magnitude;
        }

        private static float Positive(float gap) => gap > 0f ? gap : 0f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new(1f, 1f);

        internal override Vector2 Half => size / 2f;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
    }

    public static class Physics2D
    {
        private const float Gravity = -9.81f;
        private static HashSet<(Collider2D, Collider2D)> _touching = new();

        public static Collider2D OverlapCircle(Vector2 point, float radius, LayerMask layerMask) =>
            OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, LayerMask layerMask) =>
            Engine.Live<Collider2D>()
                .Where(c => c.enabled && (layerMask.value & (1 << c.gameObject.layer)) != 0 && c.DistanceTo(point) <= radius)
                .ToArray();

        internal static void Reset() => _touching = new();

        /// <summary>Moves each body by its velocity under gravity, pushes it out of solid boxes, then reports trigger enters.</summary>
        internal static void Step()
        {
            var colliders = Engine.Live<Collider2D>().Where(c => c.enabled).ToList();
            foreach (var body in Engine.Live<Rigidbody2D>())
            {
                var velocity = body.linearVelocity;
                velocity.y += Gravity * body.gravityScale * Time.fixedDeltaTime;
                body.transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
                // Only the body's first live Collider2D is pushed out in this stub; Unity uses
                // every collider attached to the body.
                var box = body.GetComponent<Collider2D>();
                foreach (var solid in colliders.Where(c => !c.isTrigger && c.gameObject != body.gameObject))
                {
                    if (!box || !box.enabled || box.isTrigger || !box.Overlaps(solid)) continue;
                    var offset = box.Center - solid.Center;
                    var overlapX = box.Half.x + solid.Half.x - Mathf.Abs(offset.x);
                    var overlapY = box.Half.y + solid.Half.y - Mathf.Abs(offset.y);
                    if (overlapX < overlapY)
                    {
                        body.transform.position += new Vector3(offset.x < 0 ? -overlapX : overlapX, 0f, 0f);
                        velocity.x = 0f;
                    }
                    else
                    {
                        body.transform.position += new Vector3(0f, offset.y < 0 ? -overlapY : overlapY, 0f);
                        velocity.y = 0f;
                    }
                }
                body.linearVelocity = velocity;
            }

            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (var i = 0; i < colliders.Count; i++)
            {
                for (var j = i + 1; j < colliders.Count; j++)
                {
                    var pair = (colliders[i], colliders[j]);
                    // This stub reports a trigger pair with no Rigidbody2D on either side; Unity
                    // sends trigger messages only when at least one of the two objects has a
                    // Rigidbody2D.
                    if ((pair.Item1.isTrigger || pair.Item2.isTrigger) && pair.Item1.gameObject != pair.Item2.gameObject && pair.Item1.Overlaps(pair.Item2))
                    {
                        touching.Add(pair);
                    }
                }
            }
            var entered = touching.Where(pair => !_touching.Contains(pair)).ToList();
            _touching = touching;
            foreach (var (first, second) in entered)
            {
                Engine.SendAll(first.gameObject, "OnTriggerEnter2D", second);
                Engine.SendAll(second.gameObject, "OnTriggerEnter2D", first);
            }
        }
    }
}
