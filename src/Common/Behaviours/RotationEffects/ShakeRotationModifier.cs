// A shake: after StartShake the rotation jitters by up to magnitude degrees around each axis,
// fading out over duration seconds.
using System;
using UnityEngine;

namespace Common.Behaviours.RotationEffects
{
    [Serializable]
    public class ShakeRotationModifier : RotationModifier
    {
        public float duration = 0.3f;
        public float magnitude = 4f;
        public float frequency = 25f;

        private float timeLeft;
        private float time;

        public void StartShake()
        {
            // Restarting during a shake resets only the countdown, so the strength jumps back to
            // full, while time keeps running and the noise carries on rather than repeating.
            timeLeft = duration;
        }

        public override Quaternion GetRotation(float deltaTime)
        {
            if (timeLeft <= 0f)
            {
                return Quaternion.identity;
            }
            timeLeft = Mathf.Max(0f, timeLeft - deltaTime);
            time += deltaTime;
            // Strength falls linearly with the time left: with the defaults, 0.15 s left of 0.3
            // gives 4 × 0.5 = 2 degrees, and a zero duration gives zero strength instead of
            // dividing by zero.
            float strength = magnitude * (duration > 0f ? timeLeft / duration : 0f);
            float t = time * frequency;
            // Perlin noise, roughly 0..1, is mapped to -1..1 and scaled, and each axis samples a
            // different line of the noise so the three axes jitter independently.
            return Quaternion.Euler(
                (Mathf.PerlinNoise(t, 0f) * 2f - 1f) * strength,
                (Mathf.PerlinNoise(0f, t) * 2f - 1f) * strength,
                (Mathf.PerlinNoise(t, t) * 2f - 1f) * strength);
        }
    }
}
