/*
 * Builds a seed-choice popup for one growing field: Init spawns one button per seed, and clicking
 * a button highlights it, shows its cost and enables sowing only when the coins suffice. Sowing
 * charges the cost, then asks for a rewarded video; when the video callback runs, the field is
 * looked up again and then sown and refilled. The popup state is popped right after the purchase
 * attempt, whatever its outcome.
 */
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

//state that manages ingame popup to choose seed to plant
public class SowingPopupStateConnector : UIConnector
{
	public Color pressedColor;
	public Color unpressedColor;
	public Text priceText;
	public GameObject coinsIcon;

	public Button sowButton;

	public GameObject seedButtonPrefab;
	public Transform seedButtonsHolder;
	List<SeedToPlantItem> seedButtons = new List<SeedToPlantItem>();
	FarmingSeed selected;
	GrowingResourceGenerator field;

	//initializes buttons for seeds, and their action 
	public void Init(GrowingResourceGenerator field){
		sowButton.onClick.AddListener(()=>SowButton());
		// Sowing stays disabled until a seed is picked.
		priceText.text = "0";
		sowButton.interactable = false;
		foreach (FarmingSeed s in Manager.Get<FarmingManager>().GetAllSeeds()) {
			this.field = field;
			GameObject go = GameObject.Instantiate (seedButtonPrefab, seedButtonsHolder) as GameObject;
			SeedToPlantItem seedScript = go.GetComponent<SeedToPlantItem>();
			seedScript.Init(s);
			seedScript.button.onClick.AddListener(()=>OnSeedClicked(seedScript));
			this.seedButtons.Add(seedScript);
		}
	}
	
	public void OnSeedClicked(SeedToPlantItem buttonClicked){
		RecolorAll();
		buttonClicked.ChangeColor(pressedColor);
		selected = buttonClicked.seed;
		// Concatenating with string.Empty turns the numeric cost into text.
		priceText.text = string.Empty + selected.GetSeedCost();
		// Affordability is checked only at click time and is not refreshed while the popup stays
		// open.
		sowButton.interactable = Manager.Get<SoftCurrencyManager>().CanIBuyThis(selected.GetSeedCost());
	}

	public void RecolorAll(){
		foreach(SeedToPlantItem i in seedButtons){
			i.ChangeColor(unpressedColor);
		}
	}

	public void SowButton(){
		Manager.Get<SoftCurrencyManager>().TryToBuySomething(selected.GetSeedCost(),
			()=>{AdsHandler.TryToShowRewardedVideo((bool succes)=>{
				// The field is found again through the manager by placeable name and build number
				// rather than through the stored reference.
				field = Manager.Get<PassiveResourceGeneratorsManager>().GetByNameAndBuildNumber(field.placeableName, field.buildNumber) as GrowingResourceGenerator;
				field.SowField(selected);
				field.RefillAll();
			}); new LowPolyStatSender.AdRequestStat(LowpolyAdReason.SOW_NOW_BUTTON,0);},
			()=>{Manager.Get<ToastManager>().ShowToast(Manager.Get<TranslationsManager>().GetText("toast.notenoughcoin", "NOT ENOUGH COINS!"),2);} 
			);
		// Runs right after TryToBuySomething returns, so the popup closes on both the buy and the
		// not-enough-coins paths.
		Manager.Get<StateMachineManager>().PopState();
	}

}
