/*
 * Drives the action buttons shown while the player targets a mob. OnSetActive caches the mob's
 * Pettable, Rideable and Chattable components, and RefreshButtons picks which buttons are visible
 * from those components, the tame state, the player's movement mode and the chatbot setting. Each
 * button callback acts on the cached components, then calls RefreshButtons so visibility follows
 * the new state. Petting works by holding a repeat button: Update polls it and the calls are
 * throttled by petButtonClickInterval.
 */
using Common.GameUI;
using Common.Managers;
using Mobs;
using UnityEngine;
using UnityEngine.UI;

namespace Menu {
	public class MobInteractionModule : GameplayModule {
		public SimpleRepeatButton petButton;
		public Button rideButton;
		public Button followButton;
		public Button chatButton;
		/// <summary>
		/// Minimum seconds between Tame calls while the pet button is held; at 0.5, holding for 2 s
		/// gives about four calls.
		/// </summary>
		public float petButtonClickInterval = 0.5f;
		/// <summary>
		/// This grows every frame even while the button is hidden, so the first press after a long
		/// idle pets at once.
		/// </summary>
		float timeSinceLastPetClick;
		Mob mobToInteract;
		Pettable pettableScript;
		Rideable rideableScript;
		Chattable chattableScript;
		public Image mobFollowIcon;
		public Sprite mobFollowSprite;
		public Sprite mobUnfollowSprite;

		public override void Init(GameplayState gameplay) {
			base.Init(gameplay);
			rideButton.onClick.AddListener(() => RideButton());
			followButton.onClick.AddListener(() => FollowButton());
			chatButton.onClick.AddListener(() => ChatButton());
		}

		public override void OnSetActive(ModuleStartData data) {
			GameobjectStartData objStartData = data as GameobjectStartData;
			// Expects data to be a GameobjectStartData whose obj carries a Mob.
			mobToInteract = objStartData.obj.GetComponent<Mob>();
			pettableScript = mobToInteract.GetComponent<Pettable>();
			rideableScript = mobToInteract.GetComponent<Rideable>();
			chattableScript = mobToInteract.GetComponent<Chattable>();
			if (pettableScript != null) {
				pettableScript.ShowTamedIndicator();
			}
			RefreshButtons();
		}

		void RefreshButtons() {
			// Pet is shown only for untamed pettable mobs and Follow only for tamed ones, so a
			// pettable mob shows exactly one of the two.
			petButton.gameObject.SetActive(pettableScript != null && !pettableScript.isTamed);
			followButton.gameObject.SetActive(pettableScript != null && pettableScript.isTamed);
			if (followButton.gameObject.activeSelf) {
				// The icon shows the action a press would take, so a following mob gets the
				// unfollow sprite.
				mobFollowIcon.sprite = mobToInteract.isFollowingPlayer ? mobUnfollowSprite : mobFollowSprite;
			}
			bool isPlayerRiding = WorldSupervisor.instance.GetPlayerScript().currentMovementMode == PlayerMovement.MovementMode.Riding;

			// Riding needs a tamed, unmounted rideable mob, and the player must not already be
			// riding.
			rideButton.gameObject.SetActive(rideableScript != null && !rideableScript.isMounted && pettableScript != null && pettableScript.isTamed && !isPlayerRiding);
			chatButton.gameObject.SetActive(chattableScript != null && Manager.Get<ModelManager>().chatbotSettings.IsWebChatBotEnabled());
		}

		void Update() {
			timeSinceLastPetClick += Time.deltaTime;
			// The held state is polled each frame rather than using a click listener, so keeping
			// the button down keeps petting.
			if (petButton.gameObject.activeSelf && petButton.pressed) {
				PetButton();
			}
		}

		public override void OnDeactivate() {
			if (pettableScript != null) {
				pettableScript.HideTamedIndicator();
			}
		}

		#region button callbacks
		void PetButton() {
			if (timeSinceLastPetClick < petButtonClickInterval) return;
			timeSinceLastPetClick = 0;
			// Once Tame sets isTamed, the refresh swaps Pet for Follow and possibly Ride.
			pettableScript.Tame();
			RefreshButtons();
		}

		void RideButton() {
			rideableScript.Mount();
			if (pettableScript != null) {
				pettableScript.HideTamedIndicator();
			}
			RefreshButtons();
      // On Android without ads-free, this shows an interstitial through a static Java call;
      // FollowButton does the same.
      if (SymbolsHelper.isAndroid && AdUnlockHandler.get.IsAdsFree == false) {
        AndroidJavaClass adAdsClass = new AndroidJavaClass("com.crazy.craft.Ads");
        adAdsClass.CallStatic("showInterstitial", "intervaljump");
      }
		}

		void ChatButton() {
			chattableScript.OnTalkClicked();
			RefreshButtons();
		}
		
		void FollowButton() {
			mobToInteract.SwitchFollow();
			RefreshButtons();
      if (SymbolsHelper.isAndroid && AdUnlockHandler.get.IsAdsFree == false) {
        AndroidJavaClass adAdsClass = new AndroidJavaClass("com.crazy.craft.Ads");
        adAdsClass.CallStatic("showInterstitial", "intervaljump");
      }
		}
		#endregion

		public override Vector3 GetModelPosition() {
			if (mobToInteract == null) {
				// If the mob has been destroyed, the module removes itself and returns zero for
				// this frame.
				WorldSupervisor.instance.GetPlayerScript().currentPlayerMode.RemoveModule(moduleType);
				return Vector3.zero;
			} else {
				return mobToInteract.transform.position;
			}
		}
	}
}
