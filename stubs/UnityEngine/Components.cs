// Stand-in for the Unity engine, not the engine: the components the scripts use. They hold state
// and do what their names say; nothing is drawn and nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 position;

        public void Translate(Vector3 translation) => position += translation;
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Here anchoredPosition is simply position, unlike Unity, where it is measured from the
        /// anchors and differs from position.
        /// </summary>
        public Vector2 anchoredPosition { get => position; set => position = value; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// Defaults to 0 here, unlike Unity, where a new Rigidbody2D has gravityScale 1.
        /// </summary>
        public float gravityScale;
    }

    public class Collider2D : Behaviour { }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float height = orthographicSize, width = height * Screen.width / Screen.height;
            return transform.position + new Vector3((position.x / Screen.width * 2 - 1) * width, (position.y / Screen.height * 2 - 1) * height, position.z);
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public bool flipX;
        public int sortingOrder;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>"playing", "paused" or "stopped".</summary>
        public string state = "stopped";
        public AudioClip lastOneShot;

        public void Play() => state = clip ? "playing" : "stopped";
        public void Stop() => state = "stopped";
        public void Pause() => state = state == "playing" ? "paused" : state;
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
    }

    public class Animator : Behaviour
    {
        /// <summary>Set by the host: the methods a trigger's clip calls as animation events.</summary>
        public Dictionary<string, string[]> events;
        public string lastTrigger;
        public Dictionary<string, bool> bools;

        public void SetTrigger(string name)
        {
            lastTrigger = name;
            // Mapped event methods run at once inside SetTrigger, unlike Unity, where animation
            // events fire as the clip plays.
            if (events != null && events.TryGetValue(name, out string[] methods))
            {
                foreach (string method in methods)
                {
                    Engine.Send(gameObject, method);
                }
            }
        }

        public void ResetTrigger(string name) => lastTrigger = lastTrigger == name ? null : lastTrigger;

        public void SetBool(string name, bool value) => (bools ??= new Dictionary<string, bool>())[name] = value;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement { }
