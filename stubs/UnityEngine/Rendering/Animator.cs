// Stand-in for the Unity engine: Animator (a real parameter store, no state machine), its controller and clips.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public class AnimationClip : Object
    {
        internal float m_Length;

        internal AnimationClip()
        {
        }

        public float length
        {
            get { return m_Length; }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_Clips = new AnimationClip[0];

        internal RuntimeAnimatorController()
        {
        }

        public AnimationClip[] animationClips
        {
            get { return (AnimationClip[])m_Clips.Clone(); }
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;

        public AnimationClip clip
        {
            get { return m_Clip; }
        }
    }

    public class Animator : Behaviour
    {
        private static AnimationClip s_DefaultClip;

        [SerializeField]
        private RuntimeAnimatorController m_Controller;

        [SerializeField]
        private AnimatorUpdateMode m_UpdateMode = AnimatorUpdateMode.Normal;

        // Floats, bools and triggers by name (a set trigger reads as true until it is reset).
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private string m_CurrentState = "";

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public AnimatorUpdateMode updateMode
        {
            get { return m_UpdateMode; }
            set { m_UpdateMode = value; }
        }

        /// <summary>
        /// Any name is stored and read back here, and an unset name reads as 0 or false with no
        /// message, unlike Unity, which knows only the parameters the controller defines and logs a
        /// warning for any other name.
        /// </summary>
        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return m_Floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return m_Bools.TryGetValue(name, out bool value) && value;
        }

        // With no state machine to run, a trigger names the state it leads to.
        public void SetTrigger(string name)
        {
            m_Bools[name] = true;
            m_CurrentState = name;
        }

        public void ResetTrigger(string name)
        {
            m_Bools[name] = false;
        }

        // The controller clip named like the current state, else its first clip; a 1-second
        // clip when the controller has none (callers index [0] without a check).
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            // layerIndex is ignored. With no controller assigned, this stub still returns the
            // default clip, unlike Unity, which returns an empty array.
            AnimationClip chosen = null;
            if (m_Controller != null)
            {
                foreach (AnimationClip clip in m_Controller.m_Clips)
                {
                    if (clip != null && string.Equals(clip.name, m_CurrentState, System.StringComparison.OrdinalIgnoreCase))
                    {
                        chosen = clip;
                        break;
                    }
                    if (chosen == null)
                    {
                        chosen = clip;
                    }
                }
            }
            if (chosen == null)
            {
                if (s_DefaultClip == null)
                {
                    s_DefaultClip = new AnimationClip();
                    s_DefaultClip.m_Length = 1f;
                }
                chosen = s_DefaultClip;
            }
            AnimatorClipInfo info = new AnimatorClipInfo();
            info.m_Clip = chosen;
            return new AnimatorClipInfo[] { info };
        }
    }

    public static partial class EngineHost
    {
        public static AnimationClip MakeAnimationClip(string name, float length)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = name;
            clip.m_Length = length;
            return clip;
        }

        public static RuntimeAnimatorController MakeAnimatorController(string name, params AnimationClip[] clips)
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.name = name;
            controller.m_Clips = clips ?? new AnimationClip[0];
            return controller;
        }
    }
}
