/*
 * Shows the gathering goal of the selected map district. Each needed resource gets a row with
 * gathered and needed counts, next to a progress bar with a percentage and a claim button that
 * opens a gift popup once the goal is ready. Selecting a new district rebuilds the rows and resets
 * the notification badge on the button's parent, adding it again when the district has a goal.
 * currentGoal is shared by the rows, the progress display and the claim flow, and is replaced on
 * each new selection.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;
using UnityEngine.UI;

public class DistrictInfoMapModule : MapModule
{
    public Text text;
    public GameObject resourcePrefab;
    public GameObject resourcesParent;
    public GameObject notExplored;

    private int selectedDistrict;
    private List<GameObject> generatedItems = new List<GameObject>();

    public Button giftProgressButton;
    public Image giftProgressImage;
    public Text giftProgressText;
    public GoalGather currentGoal;

    public override void Init()
    {
        base.Init();
        InitClaimButton(TryToClaimGatherReward);
    }

    private void TryToClaimGatherReward(GoalGather currentGoal)
    {
        // Without a goal, or before it is ready to claim, the click does nothing.
        if (currentGoal == null || !currentGoal.IsReadyForClaim())
        {
            return;
        }

        TranslationsManager translationsManager = Manager.Get<TranslationsManager>();
        string buttonText = string.Format(translationsManager.GetText("gift.claim", "Claim {0}"), currentGoal.GoldReward());
        
        // Claiming happens only when the popup button is pressed. It then refreshes progress,
        // removes the badge and runs the checkNotifications callback given to MapModule.Init.
        Action onButtonClicked = () =>
        {
            new LowPolyStatSender.MapRewardClaimedStat(currentGoal.GoldReward());
            currentGoal.Claim();
            SetProgress();
            DestroyNotification();
            checkNotifications();
        };

        GiftStartParam startParam = new GiftStartParam(onButtonClicked, buttonText);
        Manager.Get<StateMachineManager>().PushState<GiftState>(startParam);
    }
    
    public void InitClaimButton(Action<GoalGather> onClaim)
    {
        giftProgressButton.onClick.AddListener(() =>
        {
            // currentGoal is read at click time, so the button follows whichever district was
            // selected last.
            onClaim.Invoke(currentGoal);
        });
    }

    public void DestroyNotification()
    {
        GameObject target = giftProgressButton.transform.parent.gameObject;
        Manager.Get<UINotificationManager>().DestroyNotificationAt(target.GetInstanceID());
    }

    public void InitResources(int districtId)
    {
        // Rows from the previous district are destroyed before the new goal is read.
        generatedItems.ForEach((GameObject item) => Destroy(item));
        generatedItems.Clear();

        currentGoal = Manager.Get<ItemManager>().playerGoals.GetGatherGoal(districtId, true);

        if (currentGoal != null)
        {
            resourcesParent.SetActive(true);
            notExplored.SetActive(false);
            ActivateGift(true);

            Dictionary<string, int> neededThings = currentGoal.neededItems;
            Dictionary<string, int> gatheredThings = currentGoal.progress;

            // A goal with no needed items is shown as unexplored; the loop below then adds
            // nothing, but SetProgress still runs.
            if (neededThings.Count == 0)
            {
                ActivateUnexplored();
            }

            foreach (KeyValuePair<string, int> pair in neededThings)
            {
                GameObject resource = CreateItem(pair, gatheredThings);
                generatedItems.Add(resource);
            }

            SetProgress();
        }
        else
        {
            ActivateUnexplored();
        }
    }

    public void SetProgress()
    {
        // Progress is rounded up, so 0.123 shows as 13%. Callers must make sure currentGoal is not
        // null.
        giftProgressText.text = string.Format("{0}%", Mathf.CeilToInt(currentGoal.GetProgress() * 100));

        if (currentGoal.rewardClaimed)
        {
            giftProgressText.text = Manager.Get<TranslationsManager>().GetText("resources.reward.claimed", "CLAIMED");
        }

        giftProgressImage.fillAmount = currentGoal.GetProgress();
        // Every progress refresh also saves the player's goals.
        Manager.Get<ItemManager>().playerGoals.Save();
    }

    private GameObject CreateItem(KeyValuePair<string, int> pair, Dictionary<string, int> gatheredThings)
    {
        GameObject obj = Instantiate(resourcePrefab);
        BagItem item = obj.GetComponent<BagItem>();

        int count = 0;
        gatheredThings.TryGetValue(pair.Key, out count);
        // The gathered count is capped at the need, so 14 of 10 shows as 10/10. A missing entry
        // counts as 0, giving 0/10.
        item.Init(Manager.Get<ItemManager>().itemContrainer.GetResourceSprite(pair.Key), pair.Key, string.Format("{0}/{1}", Mathf.Min(count, pair.Value), pair.Value));

        item.transform.SetParent(resourcesParent.transform);
        item.transform.localScale = Vector3.one;
        return obj;
    }

    private void ActivateUnexplored()
    {
        resourcesParent.SetActive(false);
        ActivateGift(false);
        notExplored.SetActive(true);
    }

    private void ActivateGift(bool enabled)
    {
        giftProgressButton.gameObject.SetActive(enabled);
        giftProgressImage.gameObject.SetActive(enabled);
        giftProgressText.gameObject.SetActive(enabled);
    }

    /// <summary>
    /// Uses the same readiness check and popup as TryToClaimGatherReward, but the click only claims
    /// and refreshes progress.
    /// </summary>
    private void ClaimPopupAction()
    {
        if (currentGoal == null || !currentGoal.IsReadyForClaim())
        {
            return;
        }

        TranslationsManager translationsManager = Manager.Get<TranslationsManager>();
        string buttonText = string.Format(translationsManager.GetText("gift.claim", "Claim {0}"), currentGoal.GoldReward());

        Action onButtonClicked = () =>
        {
            currentGoal.Claim();
            SetProgress();
        };

        GiftStartParam startParam = new GiftStartParam(onButtonClicked, buttonText);
        Manager.Get<StateMachineManager>().PushState<GiftState>(startParam);
    }

    public override void OnPolygonSelected(int polygonId, bool isOwned)
    {
        Debug.LogFormat("Selected {0} district", polygonId);

        // Reselecting the district already shown keeps its rows and badge.
        if (selectedDistrict == polygonId)
        {
            return;
        }

        GameObject target = giftProgressButton.transform.parent.gameObject;
        selectedDistrict = polygonId;
        InitResources(polygonId);

        // The badge is keyed by the instance ID of the claim button's parent, so the old one is
        // cleared before a new one is requested for this district.
        Manager.Get<UINotificationManager>().DestroyNotificationAt(target.GetInstanceID());

        if (currentGoal != null)
        {
            Manager.Get<UINotificationManager>().TryToAddNotification(
                string.Format("map.claim.{0}", selectedDistrict),
                target.GetComponent<RectTransform>(),
                new Vector2(0.9f, 0.75f),
                true);
        }
    }
}
