/*
 * Shows a pickup button over a targeted structure. OnSetActive caches its BasicStructure, the
 * button calls Pickup on it, and GetModelPosition follows it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Menu {
	public class StructurePickupIndicatorModule : GameplayModule {
		public Button pickupButton;

		public BasicStructure structure;

		public override void Init(GameplayState gameplay) {
			base.Init(gameplay);
			pickupButton.onClick.AddListener(OnPickupButton);
		}

		public override void OnSetActive(ModuleStartData data) {
			GameobjectStartData objStartData = data as GameobjectStartData;
			// A missing start object leaves the previously cached structure in place.
			if (objStartData != null && objStartData.obj != null) {
				structure = objStartData.obj.GetComponent<BasicStructure>();
			}
		}

		public void OnPickupButton() {
			// Unity's bool test is false for destroyed objects as well as null ones.
			if (structure) {
				structure.Pickup();
			}
		}
		
		public override Vector3 GetModelPosition() {
			if (structure == null) {
				// Once the structure is gone, the module removes itself.
				WorldSupervisor.instance.GetPlayerScript().currentPlayerMode.RemoveModule(moduleType);
				return Vector3.zero;
			} else {
				return structure != null ? structure.transform.position : base.GetModelPosition();
			}
		}

		public override void EnableButtons(bool enabled) {
			base.EnableButtons(enabled);
			if (null != pickupButton) {
				pickupButton.interactable = enabled;
			}
		}
	}
}
