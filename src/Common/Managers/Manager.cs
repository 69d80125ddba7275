// Registry of the managers the scenes hold, keyed by type. Each manager registers itself when it
// wakes and survives scene loads; its Init runs once, on first use or at its Start.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common.Managers
{
    public class Manager : MonoBehaviour
    {
        /// <summary>
        /// One entry per concrete type: a second manager of the same type replaces the first when
        /// it wakes.
        /// </summary>
        private static readonly Dictionary<Type, Manager> managers = new Dictionary<Type, Manager>();
        private bool initialized;

        public static T Get<T>() where T : Manager
        {
            // Init runs on the first Get even before the manager's Start; the initialized flag
            // then keeps Start from running it again.
            Manager manager = Find(typeof(T));
            if (manager != null && !manager.initialized)
            {
                manager.initialized = true;
                manager.Init();
            }
            return manager as T;
        }

        public static bool Contains<T>() where T : Manager
        {
            return Find(typeof(T)) != null;
        }

        private static Manager Find(Type type)
        {
            Manager manager;
            // The != null check also skips an entry whose object Unity has destroyed.
            if (managers.TryGetValue(type, out manager) && manager != null)
            {
                return manager;
            }
            // Falls back to any registered manager that is an instance of the type, so Get of a
            // base type finds a subclass; with several matches, which one comes back is not
            // defined.
            foreach (Manager other in managers.Values)
            {
                if (other != null && type.IsInstanceOfType(other))
                {
                    return other;
                }
            }
            return null;
        }

        public virtual void Init()
        {
        }

        protected virtual void Awake()
        {
            managers[GetType()] = this;
            // The whole root object is kept across scene loads, so everything under the same root
            // survives with the manager.
            DontDestroyOnLoad(transform.root.gameObject);
        }

        protected virtual void Start()
        {
            if (!initialized)
            {
                initialized = true;
                Init();
            }
        }

        protected virtual void OnDestroy()
        {
            Manager manager;
            // Removes the entry only if it still points to this instance, so a destroyed duplicate
            // does not unregister the manager that replaced it.
            if (managers.TryGetValue(GetType(), out manager) && ReferenceEquals(manager, this))
            {
                managers.Remove(GetType());
            }
        }
    }
}
