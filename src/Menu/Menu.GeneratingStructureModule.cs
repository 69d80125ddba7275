/*
 * Puts a button over a resource-generating structure that opens its management state. While an
 * upgrade runs, it shows a panel with a countdown, a progress slider and a rewarded-ad button that
 * finishes the upgrade. OnSetActive binds the structure from the start data, and Update polls the
 * upgrade status every frame to switch the panels and width. If the structure disappears,
 * GetModelPosition removes the module from the player mode.
 */
using System.Collections;

using Common.UI.Special;

namespace Menu
{
	using Audio;
	using Common;
	using Common.Managers;
	using Common.UI;
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	public class GeneratingStructureModule : GameplayModule
	{
		public Button openButton;

		public GameObject upgradeInProgressPanel;

		public Text upgradeTextCounter;

		public Text structureName;

		public Button upgradeNowButton;

		public Slider progressSlider;

		public IngameResourceGeneratingStructure structure;

		private RectTransform rectTransform;

		private bool upgradeInProgress;
		private bool canClick = true;

		public override void Init(GameplayState gameplay)
		{
			base.Init(gameplay);
			rectTransform = GetComponent<RectTransform>();
			openButton.onClick.AddListener(OpenButton);
			upgradeNowButton.onClick.AddListener(UpgradeNowButton);
		}

		public override void OnSetActive(ModuleStartData data)
		{
			GameobjectStartData gameobjectStartData = data as GameobjectStartData;
			// The data is taken to be GameobjectStartData whose object carries an
			// IngameResourceGeneratingStructure.
			structure = gameobjectStartData.obj.GetComponent<IngameResourceGeneratingStructure>();
			WorldRepresentation currentWorldRep = structure.generatingPlaceable.GetCurrentWorldRep();
			structureName.text = currentWorldRep.GetTranslatedName();
			progressSlider.minValue = 0f;
			// The slider runs from 0 to the full upgrade duration, so its value is the elapsed
			// time.
			progressSlider.maxValue = structure.generatingPlaceable.upgradeDuration;
		}

		private void Update()
		{
			if (structure == null)
			{
				return;
			}
			upgradeInProgress = structure.generatingPlaceable.IsBeingUpgraded();
			upgradeInProgressPanel.SetActive(upgradeInProgress);
			openButton.gameObject.SetActive(!upgradeInProgress);
			if (upgradeInProgress)
			{
				Vector2 sizeDelta = rectTransform.sizeDelta;
				// The panel is 450 wide while upgrading and 120 otherwise. The size is written
				// only when it differs, with height 0.
				if (sizeDelta.x != 450f)
				{
					rectTransform.sizeDelta = new Vector2(450f, 0f);
				}
				// The time left is truncated to whole seconds before formatting, e.g. 3725.8
				// becomes 3725, shown as 01:02:05.
				TimeSpan timeSpan = ((int)structure.generatingPlaceable.GetTimeLeftToUpgrade()).SecondsToTimeSpan();
				// Elapsed time is the duration minus the time left, e.g. 600 − 150 = 450.
				progressSlider.value = progressSlider.maxValue - structure.generatingPlaceable.GetTimeLeftToUpgrade();
				upgradeTextCounter.text = $"{timeSpan.Hours:00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
			}
			else if (rectTransform.sizeDelta.x != 120f)
			{
				rectTransform.sizeDelta = new Vector2(120f, 0f);
			}
		}

		public void OpenButton()
		{
			SoundSource sound = structure.GetComponent<BasicStructure>().soundSource;
			if (sound)
			{
				sound.PlayEffect("use");
			}
			StateMachineManager stateMachineManager = Manager.Get<StateMachineManager>();
			GeneratingStructureStateStartParameter parameter = new GeneratingStructureStateStartParameter();
			parameter.generatingPlaceable = structure.generatingPlaceable;
			stateMachineManager.PushState<GeneratingStructureState>(parameter);
		}

		public override Vector3 GetModelPosition()
		{
			if (structure == null)
			{
				// Once the structure is gone, the module removes itself from the current player
				// mode.
				WorldSupervisor.instance.GetPlayerScript().currentPlayerMode.RemoveModule(moduleType);
				return Vector3.zero;
			}
			return structure.transform.position;
		}

		public void UpgradeNowButton()
		{
			// Taps are ignored for 4 real-time seconds after each press, whatever the ad outcome;
			// real time is unaffected by Time.timeScale.
			if (!canClick)
			{
				return;
			}
			
			canClick = false;
			StartCoroutine(WaitToShowAd());
			AdsHandler.TryToShowRewardedVideo(delegate(bool success)
			{
                // The upgrade is finished only when the rewarded video reports success.
                if (success)
                {
					structure.generatingPlaceable.UpgradeNow();
				}
			});
		}
		
		private IEnumerator WaitToShowAd()
		{
			yield return new WaitForSecondsRealtime(4);
			canClick = true;
		}
	}
}
