/*
 * Shows an interaction button over an object's Interactable. OnSetActive binds the Interactable
 * and sets the icon, and Update re-reads CanInteract each frame, swapping the icon only when the
 * result changes. Pressing the button interacts; on Android without ads-free status, it also asks
 * a Java ads class to show an interstitial.
 */
namespace Menu
{
	using Common;
	using UnityEngine;
	using UnityEngine.UI;

	public class InteractionModule : GameplayModule
	{
		public UnityEngine.UI.Button interactionButton;

		public TwoIcons twoIcons;

		private Interactable interactable;

		private bool lastButtonStatus;

		public override void Init(GameplayState gameplay)
		{
			base.Init(gameplay);
			interactionButton.onClick.AddListener(OnInteractButton);
			// Any inspector value of twoIcons is replaced by the one found under the button.
			twoIcons = interactionButton.GetComponentInChildren<TwoIcons>();
		}

		public override void OnSetActive(ModuleStartData data)
		{
			// Missing data or a missing object leaves the previously bound interactable in place.
			GameobjectStartData gameobjectStartData = data as GameobjectStartData;
			if (gameobjectStartData == null)
			{
				return;
			}
			if (gameobjectStartData.obj == null)
			{
				return;
			}
			interactable = gameobjectStartData.obj.GetComponent<Interactable>();
			bool canInteract = interactable.CanInteract();
			lastButtonStatus = canInteract;
			twoIcons.SetFirst(interactable.GetInteractIcon());
			twoIcons.Swap(canInteract ? "enabled" : "disabled");
		}

		private void Update()
		{
			if (interactable == null)
			{
				return;
			}
			bool canInteract = interactable.CanInteract();
			// Comparing with lastButtonStatus means the icons are touched only when
			// interactability flips.
			if (canInteract != lastButtonStatus)
			{
				twoIcons.SetFirst(interactable.GetInteractIcon());
				twoIcons.Swap(canInteract ? "enabled" : "disabled");
				lastButtonStatus = canInteract;
			}
		}

		public void OnInteractButton()
		{
			interactable.Interact();	
			// The interstitial request goes through a static Java method with the "intervalact"
			// key, and only on Android builds when ads are not removed.
			if (SymbolsHelper.isAndroid && AdUnlockHandler.get.IsAdsFree == false)
			{
				var unityClass = new AndroidJavaClass("com.crazy.craft.Ads");
				unityClass.CallStatic("showInterstitial", "intervalact");
			}
		}

		public override Vector3 GetModelPosition()
		{
			if (interactable == null)
			{
				// When the interactable is destroyed, the module removes itself from the player
				// mode.
				WorldSupervisor.instance.GetPlayerScript().currentPlayerMode.RemoveModule(moduleType);
				return Vector3.zero;
			}
			return interactable != null ? interactable.transform.position : base.GetModelPosition();
		}
	}
}
