// Stand-in for the Unity engine, not the engine: objects, components, behaviours and coroutines,
// only what the game's scripts use.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !(o is Component c ? c.gameObject : o).destroyed;

        /// <summary>Clones the object with its components (their fields copied) and loads it into the scene.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.components.Clear();
            foreach (Component c in original.components)
            {
                // A shallow copy: lists and other references in the clone's fields stay shared
                // with the original. References to the original's own components are not remapped
                // to the clone as Unity does.
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                if (c == original.transform)
                {
                    copy.transform = (Transform)clone;
                }
            }
            copy.transform.position = position;
            Engine.Load(copy);
            return copy;
        }

        /// <summary>Removes the object at the end of the frame.</summary>
        public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);

        /// <summary>
        /// Empty here, unlike Unity, where it keeps the object through scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Gives at most one component per object, the first, where Unity returns every
            // matching component.
            return Engine.objects.Where(o => !o.destroyed).Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool started;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            if (c is Transform t && transform != null)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name && !o.destroyed);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; the frames resume it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        /// <summary>Ends this behaviour's coroutines, but not its Invokes.</summary>
        public void StopAllCoroutines() => Engine.coroutines.FindAll(c => c.owner == this && !c.invoke).ForEach(c => c.done = true);

        public void Invoke(string methodName, float time) => StartCoroutine(Later(methodName, time)).invoke = true;

        IEnumerator Later(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double wake;
        internal int frame;
        internal bool done, invoke;

        internal void Step()
        {
            frame = Engine.frame;
            if (!routine.MoveNext())
            {
                done = true;
            }
            else
            {
                wake = Time.now + (routine.Current is WaitForSeconds w ? w.seconds : 0);
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
