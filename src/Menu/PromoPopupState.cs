/*
 * Popup that offers timed flight for a rewarded ad, with the game paused while it shows. WatchAd
 * is bound to the connector's button, the offer text carries the configured flying time, the
 * remove-ads button is rechecked on unfreeze, and every update feeds the shared flight timer into
 * the slider.
 */
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
	public class PromoPopupState : LowPolyState<PromoPopupStateConnector>
	{
		private bool canClick = true;

		public float maxFlightTime => Manager.Get<ModelManager>().promoSettings.GetFlyingTime();

		public override void StartState(StartParameter parameter)
		{
			base.StartState(parameter);
			connector.Init(WatchAd);
			// Example: a configured flying time of 600 seconds puts 10 in the {0} slot, and 90
			// seconds puts 1.5.
			connector.watchButton.GetComponentInChildren<Text>().text = string.Format(Manager.Get<TranslationsManager>().GetText("promo.flytime", "Fly For {0} minutes!").ToUpper(), maxFlightTime / 60f);
		}

		public override void UnfreezeState()
		{
			base.UnfreezeState();
			connector.UpdateRemoveAds();
		}

		public override void UpdateState()
		{
			base.UpdateState();
			connector.UpdateSlider(maxFlightTime, Manager.Get<TimerManager>().GetTimeLeft(PlayerController.FLIGHT_TIMER));
		}

		public void WatchAd()
		{
			if (canClick)
			{
				// Blocks further taps until WaitToShowAd clears the lock four seconds later,
				// whatever the ad outcome.
				canClick = false;
				StartCoroutine(WaitToShowAd());
				AdsHandler.TryToShowRewardedVideo(delegate(bool watched)
				{
					if (watched)
					{
						// Flight lasts the configured time; on both outcomes the popup closes and
						// the gameplay HUD refreshes from the player.
						Manager.Get<TimerManager>().SetTimer(PlayerController.FLIGHT_TIMER, maxFlightTime, false, false);
						WorldSupervisor.instance.GetPlayerScript().ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.Flying, true, null));
						Manager.Get<StateMachineManager>().PopState();
						Manager.Get<StateMachineManager>().GetStateInstance<GameplayState>().TryToUpdateFromPlayer();
						new LowPolyStatSender.AdRequestStat(LowpolyAdReason.FLYING_PROMO, 0);
					}
					else
					{
						Manager.Get<StateMachineManager>().PopState();
						Manager.Get<StateMachineManager>().GetStateInstance<GameplayState>().TryToUpdateFromPlayer();
					}
				});
			}
		}

		private IEnumerator WaitToShowAd()
		{
			// Realtime wait, because this popup sets the time scale to zero and a scaled wait
			// would never end.
			yield return new WaitForSecondsRealtime(4f);
			canClick = true;
		}

		public override float GetTimescaleValue()
		{
			return 0f;
		}
	}
}
