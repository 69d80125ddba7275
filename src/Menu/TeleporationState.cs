/*
 * Loading screen shown during a teleport, with a banner and the game at normal speed. With a
 * TeleportationStartParameter it sets the background and waits the given realtime seconds on the
 * shared coroutine provider before running the callback; with any other parameter it only shows.
 */
using System;
using System.Collections;
using Common.Managers;
using Common.Managers.States;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
	public class TeleporationState : LowPolyState<TeleporationStateConnector>
	{
		protected override bool ShowsBanner => true;

		public override void StartState(StartParameter parameter)
		{
			base.StartState(parameter);
			TeleportationStartParameter teleportationStartParameter = parameter as TeleportationStartParameter;
			if (teleportationStartParameter != null)
			{
				connector.Init();
				CorutineProvider.instance.StartCoroutine(WaitAndDo(teleportationStartParameter));
			}
		}

		public IEnumerator WaitAndDo(TeleportationStartParameter param)
		{
			// Realtime wait, so the delay is the given number of seconds whatever the time scale
			// is.
			yield return new WaitForSecondsRealtime(param.time);
			if (param.callbackAction != null)
			{
				param.callbackAction();
			}
		}

		public override float GetTimescaleValue()
		{
			return 1f;
		}

		public class TeleportationStartParameter : StartParameter
		{
			public Action callbackAction;

			public float time;

			public TeleportationStartParameter(Action callbackAction, float time)
			{
				this.callbackAction = callbackAction;
				this.time = time;
			}
		}
	}
}
