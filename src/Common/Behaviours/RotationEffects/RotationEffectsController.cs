// Sums rotation effects (shakes and the like) kept in numbered slots into one local rotation,
// advancing them by scaled or unscaled time.
using System.Collections.Generic;
using UnityEngine;

namespace Common.Behaviours.RotationEffects
{
    public abstract class RotationModifier
    {
        // The modifier's rotation after deltaTime more seconds.
        public abstract Quaternion GetRotation(float deltaTime);
    }

    public class RotationEffectsController
    {
        private bool useUnscaledTime;
        private SortedDictionary<int, RotationModifier> modifiers = new SortedDictionary<int, RotationModifier>();

        public RotationEffectsController(bool useUnscaledTime)
        {
            this.useUnscaledTime = useUnscaledTime;
        }

        public void AddModifier(int slot, RotationModifier modifier)
        {
            modifiers[slot] = modifier;
        }

        public Quaternion CalculateCurrentRotation()
        {
            float deltaTime = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            Quaternion rotation = Quaternion.identity;
            foreach (RotationModifier modifier in modifiers.Values)
            {
                rotation = rotation * modifier.GetRotation(deltaTime);
            }
            return rotation;
        }
    }
}
