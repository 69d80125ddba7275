/*
 * Intro screen state that never shows a banner and keeps game time at normal speed, unlike the
 * base menu states, which pause it. GetConnector gives other code access to its UI.
 */
using Common.Managers.States;
using UnityEngine;

namespace Menu
{
    public class IntroState : LowPolyState<IntroStateConnector>
    {
        public override void StartState(StartParameter parameter)
        {
            base.StartState(parameter);
        }
		
		protected override bool ShowsBanner {
			get {
				return false;
			}
		}

		public override float GetTimescaleValue()
		{
			return 1.0f;
		}

        public IntroStateConnector GetConnector()
        {
            return connector;
        }
    }
}
