// Replacement for the EZCameraShake library, not the library: own code for the one call the game
// makes, CameraShaker.Instance.ShakeOnce, as a component on the camera.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;
        private readonly List<Shake> shakes = new List<Shake>();
        private Vector3 restPosition;

        private class Shake
        {
            public float magnitude, roughness, fadeInTime, fadeOutTime, age;
        }

        void Awake()
        {
            Instance = this;
            restPosition = transform.position;
        }

        /// <summary>Shakes the camera by up to magnitude, roughness setting how fast, fading in then out.</summary>
        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            shakes.Add(new Shake { magnitude = magnitude, roughness = roughness, fadeInTime = fadeInTime, fadeOutTime = fadeOutTime });
        }

        void Update()
        {
            Vector3 offset = new Vector3(0, 0, 0);
            foreach (Shake s in shakes)
            {
                s.age += Time.deltaTime;
                float strength = s.age < s.fadeInTime ? s.age / s.fadeInTime : Math.Max(0, 1 - (s.age - s.fadeInTime) / s.fadeOutTime);
                double phase = s.age * s.roughness * 10;
                offset += new Vector3((float)Math.Sin(phase), (float)Math.Sin(phase * 1.3 + 2), 0) * (s.magnitude * strength * 0.7f);
            }
            shakes.RemoveAll(s => s.age >= s.fadeInTime + s.fadeOutTime);
            transform.position = restPosition + offset;
        }
    }
}
