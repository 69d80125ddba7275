/*
 * Gift screen that, when claimed, runs the caller's action, disables the button and animates
 * pickups flying to the drop destination, then grants the resources and closes. Each sprite spawns
 * amount pickups 0.2 realtime seconds apart before every main resource gains amount items.
 */
using System.Collections;
using Common.Managers;
using Equipment;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
	public class ResourceGiftStateConnector : GiftStateConnector
	{
		public GameObject itemDropDestination;

		public Sprite[] spritesToAnimate;

		public override void Init(System.Action onClaim, string textOnButton)
		{
			claimButton.onClick.AddListener(delegate
			{
				onClaim();
			});
			claimButton.onClick.AddListener(delegate
			{
				StartCoroutine(SpawnPickupsCoroutine());
				claimButton.interactable = false;
			});
		}

		/// <summary>
		/// Example: with three sprites and the default amount of 3, nine pickups spawn over about
		/// 1.8 seconds, then each main resource gains 3 and the state pops.
		/// </summary>
		private IEnumerator SpawnPickupsCoroutine(int amount = 3)
		{
			for (int i = 0; i < spritesToAnimate.Length; i++)
			{
				for (int j = 0; j < amount; j++)
				{
					RectTransformPositionAnimation.SpawnPickupUI(base.claimButton.transform.position, itemDropDestination, spritesToAnimate[i], delegate(Image image)
					{
						image.preserveAspect = true;
						image.color = Color.white;
					});
					yield return new WaitForSecondsRealtime(0.2f);
				}
			}
			Item[] mainResources = WorldSupervisor.instance.GetWorldConfig().mainResources;
			for (int k = 0; k < mainResources.Length; k++)
			{
				Manager.Get<ItemManager>().playerItems.AddItem(mainResources[k].itemName, amount);
			}
			Manager.Get<StateMachineManager>().PopState();
		}
	}
}
