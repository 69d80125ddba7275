/*
 * Shows a use button over a TapMinigame with its ticket cost. The button forwards to the
 * minigame's Interact, and the module removes itself once the minigame object is gone.
 */
namespace Menu
{
	using Common;
	using UnityEngine;
	using UnityEngine.UI;

	public class MinigameInteractionModule : GameplayModule
		{
		public TapMinigame minigame;

		public Button useButton;

		public Text costText;

		public override void Init(GameplayState gameplay)
		{
			base.Init(gameplay);
			useButton.onClick.AddListener(delegate
			{
				UseButton();
			});
		}

		public override void OnSetActive(ModuleStartData data)
		{
			GameobjectStartData gameobjectStartData = data as GameobjectStartData;
			if (gameobjectStartData == null)
			{
				return;
			}
			if (gameobjectStartData.obj == null)
			{
				return;
			}
			minigame = gameobjectStartData.obj.GetComponent<TapMinigame>();
			// The cost number is turned into text by concatenating it with an empty string.
			costText.text = string.Empty + minigame.ticketCost;
		}

		public void UseButton()
		{
			minigame.Interact();
		}

		public override Vector3 GetModelPosition()
		{
			// A destroyed minigame tests false here, which sends control to the removal branch.
			if (minigame)
			{
				return minigame.transform.position;
			}
			WorldSupervisor.instance.GetPlayerScript().currentPlayerMode.RemoveModule(moduleType);
			return Vector3.zero;
		}
	}
}
