/*
 * Shows a blocking overlay state that pops itself in one of three ways: after a fixed delay, after
 * a caller's callback signals it is done, or after 3 seconds when given no WaitStartParameter.
 * Callers push it with a callback that does async work, such as a scene load, and invoke the
 * passed action to close the overlay.
 */
using Common.Managers;
using Common.Managers.States;
using Menu;
using System;
using System.Collections;
using UnityEngine;

namespace Menu
{
    public class WaitState : LowPolyState<WaitStateConnector>
    {
        private WaitStartParameter startParameter;

        /// <summary>
        /// Keeps the banner visible while waiting.
        /// </summary>
        protected override bool ShowsBanner
        {
            get
            {
                return true;
            }
        }

        public override void StartState(StartParameter parameter)
        {
            base.StartState(parameter);

            startParameter = parameter as WaitStartParameter;

            // Any other or missing parameter type skips background setup and pops after 3 seconds.
            if(startParameter == null)
            {
                WaitAndDeactivate(3f);
                return;
            }

            connector.Init(startParameter.enableBackground, startParameter.backgroundColor);

            // A positive time takes priority over a callback; for example, time 2 pops after 2
            // seconds without calling callbackAction.
            if(startParameter.time > 0)
            {
                WaitAndDeactivate(startParameter.time);
                return;
            }

            if(startParameter.callbackAction != null)
            {
                AfterCallbackFinish(startParameter.callbackAction);
            }
        }

        private void AfterCallbackFinish(Action<Action> functionWithCallback)
        {
            // The callback receives an action that pops this state; the overlay stays until the
            // callback invokes it.
            functionWithCallback(() =>
            {
                Manager.Get<StateMachineManager>().PopState();
            });
        }

        private void WaitAndDeactivate(float waitTime)
        {
            // The coroutine runs on the StateMachineManager rather than on this state.
            Manager.Get<StateMachineManager>().StartCoroutine(WaitCoroutine(waitTime));
        }

        private IEnumerator WaitCoroutine(float waitTime)
        {
            // Realtime waiting ignores Time.timeScale, so a paused game still finishes the wait.
            yield return new WaitForSecondsRealtime(waitTime);
            Manager.Get<StateMachineManager>().PopState();
        }

        public class WaitStartParameter : StartParameter
        {
            public bool enableBackground = false;
            public Color backgroundColor;
            public Action<Action> callbackAction = null;
            /// <summary>
            /// -1 means no timer; only a value above zero starts the timed pop.
            /// </summary>
            public float time = -1f;

            public WaitStartParameter(bool enableBackground, Color backgroundColor, float time)
            {
                SetThings(enableBackground, backgroundColor, time: time);
            }

            public WaitStartParameter(bool enableBackground, Color backgroundColor, Action<Action> callbackAction)
            {
                SetThings(enableBackground, backgroundColor, callbackAction: callbackAction);
            }

            public WaitStartParameter(bool enableBackground, Color backgroundColor, float time, Action<Action> callbackAction)
            {
                SetThings(enableBackground, backgroundColor, callbackAction: callbackAction);
            }

            private void SetThings(
                bool enableBackground,
                Color backgroundColor,
                Action<Action> callbackAction = null,
                float time = -1f
            )
            {
                this.enableBackground = enableBackground;
                this.backgroundColor = backgroundColor;
                this.callbackAction = callbackAction;
                this.time = time;
            }
        }
    }
}
