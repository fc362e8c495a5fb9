// Replacement for the DOTween library (DG.Tweening), not the library: own code for the tween calls
// GameManager makes. Tweens advance each frame on scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InOutSine }

    public class Tween
    {
        internal Component target;
        internal float from, to, duration, elapsed;
        internal Action<float> setter;
        /// <summary>
        /// Stays Linear unless SetEase is called, unlike DOTween, whose default ease is OutQuad.
        /// Only Linear and InOutSine exist here.
        /// </summary>
        internal Ease ease;
        internal Action onComplete;

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        internal void Advance()
        {
            elapsed += Time.deltaTime;
            if (elapsed >= duration)
            {
                DOTween.tweens.Remove(this);
                Complete();
                return;
            }
            float t = elapsed / duration;
            setter(from + (to - from) * (ease == Ease.InOutSine ? (1 - (float)Math.Cos(Math.PI * t)) / 2 : t));
        }

        internal void Complete()
        {
            setter(to);
            onComplete?.Invoke();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static GameObject driver;

        public static Tween DOOrthoSize(this Camera camera, float to, float duration)
        {
            return Begin(camera, camera.orthographicSize, to, duration, v => camera.orthographicSize = v);
        }

        public static Tween DOFade(this CanvasGroup group, float to, float duration)
        {
            return Begin(group, group.alpha, to, duration, v => group.alpha = v);
        }

        /// <summary>Drops the target's tweens; complete first puts each on its end value and calls its OnComplete.</summary>
        public static void DOKill(this Component target, bool complete)
        {
            foreach (Tween t in tweens.FindAll(t => t.target == target))
            {
                tweens.Remove(t);
                if (complete)
                {
                    t.Complete();
                }
            }
        }

        static Tween Begin(Component target, float from, float to, float duration, Action<float> setter)
        {
            if (!driver)
            {
                tweens.Clear();
                driver = new GameObject("[DOTween]");
                driver.AddComponent<Driver>();
                Engine.Load(driver);
            }
            Tween tween = new Tween { target = target, from = from, to = to, duration = duration, setter = setter };
            tweens.Add(tween);
            return tween;
        }

        class Driver : MonoBehaviour
        {
            void Update()
            {
                foreach (Tween t in tweens.ToArray())
                {
                    if (tweens.Contains(t))
                    {
                        t.Advance();
                    }
                }
            }
        }
    }
}
