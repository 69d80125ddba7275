/*
 * Shows the progress of one construction site and lets the player watch a rewarded ad to skip
 * time. OnSetActive binds the site from the start data and labels the skip button in minutes from
 * the "buildingskip" reward config. Update refreshes the slider and countdown each frame from the
 * placeable's timer. Once the site object is gone, Update asks the player controller to update
 * gameplay instead. Skip clicks are throttled to one per four real-time seconds while the module is shown.
 */
using Common.Managers;
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menu{
//module starting when clicked a building from unrepaired category.
public class ConstructionSiteModule : GameplayModule {
	public Slider constructionProgress;
	public Text constructionTimer;
	public SpawningStructure constructionSite;
	public Text constructionName;
	public Button skipButton;

	Text skipText;
	bool canClick = true;

	//starts the ui
	public override void Init(GameplayState gameplay){
		base.Init(gameplay);
		skipButton.onClick.AddListener(()=>SkipButton());
	}

	public override void OnSetActive(ModuleStartData data)
	{
		GameobjectStartData startData = data as GameobjectStartData;
		skipText = skipButton.GetComponentInChildren<Text>();
		// The config value is divided by 60 and truncated, so 1800 becomes 30.
		int minutes = (int)(Manager.Get<ModelManager>().adRewardsSettings.GetConfigForName("buildingskip").value/60);
		skipText.text = string.Format(Manager.Get<TranslationsManager>().GetText("building.finish","Skip {0} Minutes"), minutes);
		constructionSite = startData.obj.GetComponent<SpawningStructure>();
		constructionProgress.minValue = 0;
		constructionProgress.maxValue = constructionSite.GetPlaceable().GetBuildingDuration();
		constructionName.text = constructionSite.GetPlaceable().GetCurrentWorldRep().GetTranslatedName();
	}

	//button with free speedup of building
	public void SkipButton(){
		if(!canClick)
			return;

		// The coroutine re-enables clicks after 4 seconds whether or not the ad finished.
		canClick=false;
		StartCoroutine(WaitToShowAd());
		AdsHandler.TryToShowRewardedVideo((bool seen)=>
		{
			if(seen)
			{
				// The skip is applied only when the ad reports it was seen.
				Manager.Get<PlaceableManager>().OnObjectSkipButton(constructionSite.GetPlaceable());
			}
		});
	}

	System.Collections.IEnumerator WaitToShowAd(){
		yield return new WaitForSecondsRealtime(4);
		canClick = true;
	}

	// Deactivating the module stops that coroutine, so clicks are re-enabled here for the next site.
	public override void OnDeactivate(){
		canClick = true;
	}

	void Update(){
		// Unity's null check also catches a destroyed site object.
		if(constructionSite==null){
			PlayerController pc = WorldSupervisor.instance.GetPlayerScript();
			pc.TryToUpdateGameplay();
			return;
		}
		RefreshSlider();
	}
	
	void RefreshSlider(){
		// Progress is the duration minus the time left: a duration of 600 with 150 left gives 450.
		constructionProgress.value = constructionProgress.maxValue - Manager.Get<TimerManager>().GetTimeLeft(constructionSite.GetPlaceable().GetTimerKey());
			
		// The remaining seconds are shown as hh:mm:ss, so 150 becomes 00:02:30.
		System.TimeSpan span = TimeSpanExtensions.SecondsToTimeSpan((int)constructionProgress.maxValue-(int)constructionProgress.value);
		constructionTimer.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
	}
	
	public override Vector3 GetModelPosition(){
		if(constructionSite==null){
			// Once the site is gone, the module removes itself from the player mode and reports
			// the origin.
			WorldSupervisor.instance.GetPlayerScript().currentPlayerMode.RemoveModule(moduleType);
			return Vector3.zero;
		}
		return constructionSite.transform.position;
	}
}
}
