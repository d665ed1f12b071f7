// Stand-in for the Unity engine, not Unity's code: its math types and a plain 2D physics step (circles
// moving by their velocity and bouncing off boxes and each other), written from the game's calls.
// Positions are centred screen pixels: a RectTransform's anchoredPosition.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude == 0 ? zero : this * (1 / magnitude);

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        /// <summary>
        /// Prints whole numbers; Unity prints the components with decimals.
        /// </summary>
        public override string ToString() => $"({x:0}, {y:0})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        private float angle; // degrees about z, the only turn a 2D game makes

        public static Quaternion identity => new Quaternion();
        /// <summary>
        /// Only the z angle is kept; Unity builds a full rotation from all three angles.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { angle = z };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)Math.PI / 180;
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Bodies here move only by their velocity, with no gravity, mass or drag, whereas a Unity
        /// Rigidbody2D falls under gravity by default.
        /// </summary>
        public Vector2 velocity;
        public bool freezeRotation;
    }

    public abstract class Collider2D : Component
    {
        public bool enabled = true;
        public Vector2 offset;

        internal Vector2 centre => transform.anchoredPosition + offset;

        // the point of this collider nearest to p (p itself when inside)
        internal abstract Vector2 Closest(Vector2 p);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float scaledRadius => radius * transform.localScale.x;

        internal override Vector2 Closest(Vector2 p)
        {
            Vector2 d = p - centre;
            return d.magnitude <= scaledRadius ? p : centre + d.normalized * scaledRadius;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;

        internal override Vector2 Closest(Vector2 p)
        {
            return new Vector2(Math.Clamp(p.x, centre.x - size.x / 2, centre.x + size.x / 2),
                Math.Clamp(p.y, centre.y - size.y / 2, centre.y + size.y / 2));
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class LayerMask
    {
        private static List<string> layers = new List<string> { "Default" };

        /// <summary>
        /// An unknown name is registered and given the next index; Unity returns -1 for a layer
        /// that is not defined.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName))
            {
                layers.Add(layerName);
            }
            return layers.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        // origin is a screen pixel from the bottom-left; the enabled collider under it nearest its centre
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            // Direction and distance are ignored and the test is at one point; Unity casts a ray
            // from a world position along direction up to distance.
            Vector2 point = origin - new Vector2(Screen.width / 2f, Screen.height / 2f);
            return new RaycastHit2D
            {
                collider = Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && Vector2.Distance(c.Closest(point), point) == 0)
                    .OrderBy(c => Vector2.Distance(c.centre, point)).FirstOrDefault()
            };
        }

        private static Collider2D[] Colliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.transform.anchoredPosition += body.velocity * dt;
            }
            HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
            Collider2D[] colliders = Colliders();
            foreach (CircleCollider2D a in colliders.OfType<CircleCollider2D>())
            {
                foreach (Collider2D b in colliders)
                {
                    Vector2 normal = a.centre - b.Closest(a.centre);
                    float depth = a.scaledRadius - normal.magnitude;
                    if (a == b || touching.Contains((b, a)) || depth <= 0 || normal.magnitude == 0)
                    {
                        continue;
                    }
                    touching.Add((a, b));
                    normal = normal.normalized;
                    Rigidbody2D bodyA = a.GetComponent<Rigidbody2D>(), bodyB = b.GetComponent<Rigidbody2D>();
                    if (bodyB == null) // a fixed box: reflect
                    {
                        a.transform.anchoredPosition += normal * depth;
                        float approach = bodyA.velocity.x * normal.x + bodyA.velocity.y * normal.y;
                        bodyA.velocity -= normal * (2 * Math.Min(approach, 0));
                    }
                    else // two equal balls: swap the speeds along the normal
                    {
                        a.transform.anchoredPosition += normal * (depth / 2);
                        b.transform.anchoredPosition -= normal * (depth / 2);
                        Vector2 relative = bodyA.velocity - bodyB.velocity;
                        float approach = Math.Min(relative.x * normal.x + relative.y * normal.y, 0);
                        bodyA.velocity -= normal * approach;
                        bodyB.velocity += normal * approach;
                    }
                    if (!contacts.Contains((a, b)) && !contacts.Contains((b, a)))
                    {
                        Enter(a, b);
                        Enter(b, a);
                    }
                }
            }
            contacts = touching;
        }

        private static void Enter(Collider2D self, Collider2D other)
        {
            foreach (MonoBehaviour behaviour in self.GetComponents<MonoBehaviour>())
            {
                behaviour.Call("OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject });
            }
        }
    }
}
