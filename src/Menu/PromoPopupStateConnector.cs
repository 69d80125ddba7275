/*
 * View for the flight promo popup: wires the watch and remove-ads buttons, hides remove-ads once
 * ads are off, and shows the remaining flight time as a slider and an m:ss label.
 */
using Common.Managers.States.UI;
using BrarimexCommon;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
	public class PromoPopupStateConnector : UIConnector
	{
		public Slider countDownSlider;

		public Text sliderText;

		public Button watchButton;

		public System.Action watchButtonAction;

		public GameObject removeAds;

		public Button removeAdsButton;

		public void Init(System.Action watchAction)
		{
			watchButton.onClick.AddListener(delegate
			{
				watchAction();
			});
			removeAdsButton.onClick.AddListener(delegate
			{
				RemoveAds();
			});
			removeAdsButton.gameObject.SetActive(!AdUnlockHandler.get.IsAdsFree);
		}

		public void UpdateRemoveAds()
		{
			removeAdsButton.gameObject.SetActive(!AdUnlockHandler.get.IsAdsFree);
		}

		public void UpdateSlider(float maxValue, float currentValue)
		{
			countDownSlider.maxValue = maxValue;
			countDownSlider.value = currentValue;
			// Example: 125.5 seconds gives 2 whole minutes, then (2.0917 - 2) * 60 = 5.5 truncates
			// to 5, shown as 2:05.
			int minutes = (int)(currentValue / 60f);
			int seconds = (int)((currentValue / 60f - minutes) * 60f);
			sliderText.text = $"{minutes}:{seconds:00}";
		}

		private void RemoveAds()
		{
			AdUnlockHandler.get.TryToUnlockAds();
			new LowPolyStatSender.ClickedRemoveAdsStat();
			// Reads the flag again after the unlock attempt, so the removed stat is sent only if
			// ads are already off when the call returns.
			if (AdUnlockHandler.get.IsAdsFree)
			{
				new LowPolyStatSender.AdsRemovedStat();
			}
		}
	}
}
