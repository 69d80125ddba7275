/*
 * Drives the panel for one farming field. A single interact button either opens the seed list or
 * waters a sown field, and a harvest button appears once the crop is grown. Seed buttons are built
 * once in Init and charge coins before sowing. CheckAndActivate recomputes which buttons are shown
 * from the field state and isPlantingEnabled, every frame and after each action. Watering runs as
 * a coroutine that locks movement and gameplay buttons, uses one water item and then restores
 * everything.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States.UI;
using Equipment;
using UnityEngine;
using UnityEngine.UI;

namespace Menu{
//ui module starting when clicked on a growing generator on ground.
public class FarmingModule : GameplayModule {
	public Button interactButton;
	public Button harvestButton;
	public Button closePlanting;

	/// <summary>
	/// True while the seed list is open; it is reset on each OnSetActive, on sowing and on close.
	/// </summary>
	public bool isPlantingEnabled;
	
	public GameObject plantingModule;

	public Transform SeedButtonsHolder;
	public GameObject seedButtonPrefab;
	public List<SeedToPlantItem> seedButtons = new List<SeedToPlantItem>();

	public Slider waterLevelSlider;
	
	public IngameFarmingField field;
	public Item water;
	private TwoIcons interactButtonIcons;
	/// <summary>
	/// Keeps a second watering coroutine from starting while one is running.
	/// </summary>
	bool isWatering;

	//starts the ui
	public override void Init(GameplayState gameplay){
		base.Init(gameplay);
		interactButtonIcons = interactButton.gameObject.GetComponentInChildren<TwoIcons>();
		interactButton.onClick.AddListener(InteractButton);
		closePlanting.onClick.AddListener(OnClosePlanting);
		harvestButton.onClick.AddListener(HarvestButton);
		foreach (FarmingSeed s in Manager.Get<FarmingManager>().GetAllSeeds()) {
			GameObject go = GameObject.Instantiate (seedButtonPrefab, SeedButtonsHolder);
			SeedToPlantItem seedScript = go.GetComponent<SeedToPlantItem>();
			seedScript.Init(s);
			seedScript.button.onClick.AddListener(()=> OnSeedClicked( seedScript.seed));
			this.seedButtons.Add(seedScript);
		}
	}

	void Update(){
		if(field==null)
			return;
		CheckAndActivate();
		// The slider follows the field's water level every frame.
		waterLevelSlider.value = field.GetWaterLevel();
	}

	//buys the seed and sows the field
	public void OnSeedClicked(FarmingSeed seed){
		// TryToBuySomething picks between the success and failure callbacks, so sowing happens
		// only on a successful purchase.
		Manager.Get<SoftCurrencyManager>().TryToBuySomething(seed.GetSeedCost(),
			()=>{ field.growingPlaceable.SowField(seed); isPlantingEnabled = false; },
			()=>{Manager.Get<ToastManager>().ShowToast(Manager.Get<TranslationsManager>().GetText("toast.notenoughcoin", "NOT ENOUGH COINS!"),2);} 
			);
	}

	//when the module starts
	public override void OnSetActive(ModuleStartData data){
		isPlantingEnabled = false;
		GameobjectStartData startData = data as GameobjectStartData;
		field = startData.obj.GetComponent<IngameFarmingField>();
		CheckAndActivate();
    Audio.SoundSource audio=GetComponent<Audio.SoundSource>();
		if(audio)
			audio.PlayEffect("use");
	}

	//hides buttons on the canvas accodring to state of generator
	void CheckAndActivate(){
		harvestButton.gameObject.SetActive(field.IsFieldGrown());
		// Grown shows harvest only. Unsown with planting closed shows interact. Unsown with
		// planting open swaps interact for the seed panel. Sown but not grown shows interact for
		// watering.
		interactButton.gameObject.SetActive(!field.IsFieldGrown() && (!isPlantingEnabled||field.IsFieldSown()));
		plantingModule.SetActive(!field.IsFieldSown()&&isPlantingEnabled);

		// The interact icon shows "enabled" only on a sown field.
		interactButtonIcons.Swap(field.IsFieldSown()?"enabled":"disabled");
	}

	//interact button controls opening sowing menu, or watering
	public void InteractButton(){
		// Interact is ignored while a quest state is current.
		if(Manager.Get<StateMachineManager>().IsCurrentStateA<QuestState>())
			return;

		if(field.IsFieldSown() && !isWatering && HasWater())
		{
			StartCoroutine(WaterTheField(Manager.Get<ModelManager>().resourcesSettings.GetResourcesGatherTime()));
		}
		else{
			// Any case that cannot water lands here, but a sown field keeps the seed panel hidden.
			isPlantingEnabled=true;
		}
		CheckAndActivate();
	}

	public bool HasWater()
	{
		// With no ItemManager registered, water counts as available and is never consumed.
		return !Manager.Contains<ItemManager>() || Manager.Get<ItemManager>().playerItems.ItemCount(water) > 0;
	}

	public void HarvestButton(){
		field.OnHarvest();
	}

	//WATERING COROUTINE
	System.Collections.IEnumerator WaterTheField(float time){
		isWatering = true;
		PlayerController pc = WorldSupervisor.instance.GetPlayerScript();
		pc.EquipTool(PlayerTool.WateringCan);
		pc.animator.SetTrigger("Use");
		pc.EnableMovement(false);
		EnableGameplayButtons(false);

		// Waits the gather time plus 0.02 s in scaled time before ending the animation and
		// watering the field.
		yield return new WaitForSeconds(time + 0.02f);
		pc.animator.SetTrigger("UseFinished");
		field.WaterTheField();
		if(Manager.Contains<ItemManager>())
			Manager.Get<ItemManager>().playerItems.DecreaseItem(water.itemName, 1);

		CheckAndActivate ();
		pc.EnableMovement(true);
		// Movement returns at once, and gameplay buttons come back 0.1 real-time seconds later.
		yield return new WaitForSecondsRealtime(0.1f);
        EnableGameplayButtons(true);
		isWatering = false;
		pc.ClearTool();
	}

	//disable gameplay buttons
	public void EnableGameplayButtons(bool enabled){
		// This does nothing unless the current state is a GameplayState.
		GameplayState gs = Manager.Get<StateMachineManager>().currentState as GameplayState;
		if(gs==null)
			return;

		gs.EnableButtons(enabled);
	}

	public void OnClosePlanting(){
		isPlantingEnabled = false;
		CheckAndActivate();
	}
		
	public override Vector3 GetModelPosition(){
		if(field==null){
			// Once the field is gone, the module removes itself and reports the origin.
			WorldSupervisor.instance.GetPlayerScript().currentPlayerMode.RemoveModule(moduleType);
			return Vector3.zero;
		}
		return field.transform.position;
	}

	public override void EnableButtons(bool enabled)
	{
		base.EnableButtons(enabled);
		// The interact and close-planting buttons are switched together with the base buttons.
		interactButton.interactable = enabled;
		closePlanting.interactable = enabled;
	}
}
}
