/*
 * Keeps the HUD player bar in sync with RuntimePlayerState: avatar, coins, level text and
 * experience fill. Update rewrites coins and level every frame, and it rewrites the fill unless an
 * animation is driving it. An experience gain animates the fill forward while a spawned effect
 * slides along it. Level-ups and drops in progress snap straight to the new value through Refresh,
 * which also subscribes to the experience events once; OnDestroy unsubscribes.
 */
using Common;
using Common.Managers;
using Mobs;
using UnityEngine;
using UnityEngine.UI;

public class PlayerBar : MonoBehaviour {
	public Image avatar;
	public Image progress;
	public Text coins;
	public Text currentLevel;
	public GameObject spotToSpawnPrefab;
	public bool registered;
	public GameObject fxObjectPrefab;
	GameObject fxInstance;
	bool isAnimationActive;

	void Awake() {
		avatar.sprite = Manager.Get<AvatarManager>().GetAvatarFromPlayer();
		AddMoneyButton();
	}

	void AddMoneyButton() {
		// The whole bar becomes a button with no visual transition, and pressing it opens the
		// watch-ad-for-currency offer.
		Button button = gameObject.AddComponent<Button>();
		button.onClick.AddListener(() => Manager.Get<SoftCurrencyManager>().OpenWatchAdToGetCurrency());
		button.transition = Selectable.Transition.None;
	}

	public void Refresh(RuntimePlayerBar playerBar) {
		// Hides the template effect object; each instance is activated explicitly when spawned.
		fxObjectPrefab.SetActive(false);
		avatar.sprite = Manager.Get<AvatarManager>().GetAvatarFromPlayer();
		progress.fillAmount = playerBar.levelProgress;
		coins.text = playerBar.coins.ToString();
		// registered stops repeated Refresh calls from adding duplicate handlers.
		if (!registered) {
			ExperienceManager.onExpIncrease += OnExperienceIncrease;
			Manager.Get<ExperienceManager>().onLevelUpCallbacks += OnLevelUp;
			registered = true;
		}
	}

	void OnDestroy() {
		ExperienceManager.onExpIncrease -= OnExperienceIncrease;
		Manager.Get<ExperienceManager>().onLevelUpCallbacks -= OnLevelUp;
	}

	void Update() {
		RuntimePlayerBar playerBar = RuntimePlayerState.GetBarInfo();
		coins.text = playerBar.coins.ToString();
		if (!isAnimationActive)	progress.fillAmount = playerBar.levelProgress;
		currentLevel.text = string.Format(Manager.Get<TranslationsManager>().GetText("bar.level", "LVL: {0}"), playerBar.level);
	}
	
	public void OnExperienceIncrease(int amount, int currentExperience) {
		float nextProgress = RuntimePlayerState.GetBarInfo().levelProgress;
		// When the fill is already past the new progress, such as a drop from 0.9 to 0.1, it snaps
		// to the new value instead of animating backwards.
		if (progress.fillAmount > nextProgress) {
			Refresh(RuntimePlayerState.GetBarInfo());
		} else {
			AnimateProgressBar(progress.fillAmount, nextProgress);
		}
	}

	public void OnLevelUp() {
		Refresh(RuntimePlayerState.GetBarInfo());
	}

	void AnimateProgressBar(float start, float end) {
		isAnimationActive = true;
		fxInstance = Instantiate(fxObjectPrefab);
		fxInstance.SetActive(true);
		fxInstance.transform.SetParent(spotToSpawnPrefab.transform);
		fxInstance.transform.localPosition = Vector3.zero;
		ExpBar expBar = fxInstance.GetComponent<ExpBar>();
		float progressWidth = progress.rectTransform.rect.width;
		float rootPosition = fxInstance.GetComponent<RectTransform>().localPosition.x;
		// Maps fill fractions to x positions: with width 200, root 0, start 0.25 and end 0.5, the
		// effect moves from 50 to 100.
		float startX = progressWidth * start + rootPosition;
		float endX = progressWidth * end + rootPosition;
		// The duration scales with the gained fraction, so a 0.25 gain with an expBar.time of 2
		// takes 0.5 s.
		float time = (end - start) * expBar.time;
		FloatAnimator.CreateNewAnimation(delegate (float value) {
			if (progress != null) {
				progress.fillAmount = value;
			}
		}, start, end, time, delegate {
			if (gameObject != null) {
				// Clearing the flag hands the fill back to Update.
				isAnimationActive = false;
			}
		}, true);
		FloatAnimator.CreateNewAnimation(delegate (float value) {
			if (fxInstance != null) {
				fxInstance.GetComponent<RectTransform>().localPosition = fxInstance.GetComponent<RectTransform>().localPosition.WithX(value);
			}
		}, startX, endX, time, delegate {
			if (expBar != null) {
				// When the slide finishes, the effect's animator gets the End trigger.
				expBar.animator.SetTrigger("End");
			}
		}, true);
	}
}
