// Developer mode: off on a player's device; switched on from the context menu, it tells the parts
// that asked to know.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common.Behaviours
{
    public class DeveloperModeBehaviour : MonoBehaviourSingleton<DeveloperModeBehaviour>
    {
        public bool isDeveloper;

        private readonly List<Action> onActivated = new List<Action>();

        public void AddOnActivatedCallback(Action callback)
        {
            onActivated.Add(callback);
        }

        public void RemoveOnActivatedCallback(Action callback)
        {
            onActivated.Remove(callback);
        }

        [ContextMenu("Developer mode")]
        public void Activate()
        {
            isDeveloper = true;
            foreach (Action callback in onActivated.ToArray())
            {
                callback();
            }
        }
    }
}
