/*
 * Shows a dismount button while riding. OnSetActive and RefreshModule both cache the Rideable from
 * the passed object, so a refresh retargets the button to the new mount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Menu {
	public class MobRidingModule : GameplayModule {
		public Button dismountButton;

		public Rideable rideableScript;
		
		public override void Init(GameplayState gameplay) {
			base.Init(gameplay);
			dismountButton.onClick.AddListener(() => DismountButton());
		}

		public override void OnSetActive(ModuleStartData data) {
			GameobjectStartData objStartData = data as GameobjectStartData;
			rideableScript = objStartData.obj.GetComponent<Rideable>();
		}

		public override void RefreshModule(ModuleStartData data) {
			GameobjectStartData objStartData = data as GameobjectStartData;
			rideableScript = objStartData.obj.GetComponent<Rideable>();
		}
		
		void DismountButton() {
			rideableScript.Dismount();
		}
	}
}
