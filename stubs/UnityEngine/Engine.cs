// Stand-in for the Unity engine, not the engine: the scene, its frames (60 a second), messages
// found by name, 2D physics of velocities, gravity and circle triggers. The host (the example, the
// tests) loads the scene's objects and runs the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly HashSet<GameObject> doomed = new HashSet<GameObject>();
        internal static int frame;
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Empties the scene and sets time and input back, for a fresh load.</summary>
        public static void Reset()
        {
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            coroutines.Clear();
            doomed.Clear();
            touching.Clear();
            Time.now = 0;
            Time.timeScale = 1;
            Input.touches = new Touch[0];
        }

        /// <summary>Puts objects into the scene: every Awake now, Start before their first Update.</summary>
        public static void Load(params GameObject[] scene)
        {
            objects.AddRange(scene);
            foreach (GameObject o in scene)
            {
                Send(o, "Awake");
            }
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frame++;
            Time.deltaTime = Time.timeScale / 60f;
            Time.now += Time.deltaTime;
            foreach (GameObject o in objects.Where(o => !o.started && !doomed.Contains(o)).ToArray())
            {
                o.started = true;
                Send(o, "Start");
            }
            // FixedUpdate and physics run once per frame at the frame's delta here, unlike Unity's
            // separate fixed 0.02 second step.
            if (Time.timeScale > 0)
            {
                SendAll("FixedUpdate");
                Physics();
            }
            SendAll("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.frame < frame && Time.now >= c.wake)
                {
                    c.Step();
                }
            }
            foreach (GameObject o in doomed)
            {
                o.destroyed = true;
                objects.Remove(o);
            }
            doomed.Clear();
            coroutines.RemoveAll(c => c.done || c.owner.gameObject.destroyed);
        }

        /// <summary>Calls the named method, private ones included, on every MonoBehaviour of the object.</summary>
        public static void Send(GameObject o, string message, params object[] args)
        {
            // Enabled is not checked, so Update and FixedUpdate reach disabled behaviours too,
            // where Unity skips them.
            foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!methods.TryGetValue((b.GetType(), message), out MethodInfo m))
                {
                    m = methods[(b.GetType(), message)] = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                m?.Invoke(b, args);
            }
        }

        static void SendAll(string message)
        {
            foreach (GameObject o in objects.Where(o => o.started).ToArray())
            {
                Send(o, message);
            }
        }

        static void Physics()
        {
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                rb.velocity.y -= 9.81f * rb.gravityScale * Time.deltaTime;
                rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);
            }
            CircleCollider2D[] cs = Object.FindObjectsOfType<CircleCollider2D>().Where(c => c.enabled).ToArray();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cs.Length; i++)
            {
                for (int j = i + 1; j < cs.Length; j++)
                {
                    // Any two enabled circles that overlap get trigger messages, with no
                    // Rigidbody2D or isTrigger needed as Unity requires. No OnTriggerExit2D is
                    // ever sent.
                    if (((Vector2)(cs[i].transform.position - cs[j].transform.position)).magnitude <= cs[i].radius + cs[j].radius)
                    {
                        now.Add((cs[i], cs[j]));
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in now)
            {
                string message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Send(a.gameObject, message, b);
                Send(b.gameObject, message, a);
            }
            touching = now;
        }
    }
}
