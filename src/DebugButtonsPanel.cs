/*
 * Developer shortcuts wired in Start: toggle the player's collider and YPositionKeeper, cycle a
 * movement speed multiplier, add coins, add 100 of every item and force the current quest to
 * finish.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugButtonsPanel : MonoBehaviour
{
    public Button enableColliderButton;
    public Button speedButton;
    public Button coinsButton;
    public Button skipQuestButton;
    public Button getResourcesButton;
    /// <summary>
    /// Starts true, so the first click disables both components.
    /// </summary>
    bool collide = true;
    public int currentSpeedIndex;
    public float[] speeds = new float[] { 1f, 3f, 15f};
    // Start is called before the first frame update
    void Start()
    {
        enableColliderButton.onClick.AddListener(SwitchPlayerCollider);
        speedButton.onClick.AddListener(SwitchSpeed);
        coinsButton.onClick.AddListener(GetCoins);
        skipQuestButton.onClick.AddListener(SkipQuest);
        getResourcesButton.onClick.AddListener(GetResources);
    }

    public void SwitchPlayerCollider()
    {
        collide = !collide;
        var player = WorldSupervisor.instance.GetPlayerObject();
        var positionKeeper = player.GetComponent<YPositionKeeper>();
        var capCollider = player.GetComponent<CapsuleCollider>();
        positionKeeper.enabled = collide;
        capCollider.enabled = collide;
        Text tx = enableColliderButton.GetComponentInChildren<Text>();
        // The label names the action the next click will take.
        tx.text = (!collide ? "Enable" : "Disable") + "\nCollider";
    }

    public void SwitchSpeed()
    {
        // Applies the speed at the current index before advancing, so clicks give 1, 3, 15, then 1
        // again.
        float nextSpeed = speeds[currentSpeedIndex];
        WorldSupervisor.instance.GetPlayerScript().movementController.SetSpeedMultipler(nextSpeed);
        Text tx = speedButton.GetComponentInChildren <Text>();
        tx.text = "Speed\nx" + nextSpeed;

        currentSpeedIndex++;
        if(currentSpeedIndex >= speeds.Length)
        {
            currentSpeedIndex = 0;
        }
    }

    public void GetCoins()
    {
        if(Common.Managers.Manager.Contains<SoftCurrencyManager>())
            Common.Managers.Manager.Get<SoftCurrencyManager>().OnCurrencyChange(10000);
    }

    public void GetResources()
    {
        if (Common.Managers.Manager.Contains<Equipment.ItemManager>())
        {
            var itemManager = Common.Managers.Manager.Get<Equipment.ItemManager>();

            for (int i = 0; i < itemManager.itemContrainer.itemGroups.Length; i++)
            {
                var group = itemManager.itemContrainer.itemGroups[i];
                for(int j = 0; j < group.items.Count; j++)
                {
                    var item = group.items[j];
                    // Adds 100 of every item in every group of the item container.
                    itemManager.playerItems.AddItem(item.itemName, 100, 1);
                }
            }
        }
    }

    public void SkipQuest()
    {
        if(Common.Managers.Manager.Contains<QuestManager>())
        {
            Common.Managers.Manager.Get<QuestManager>().ForceQuestFinish();
        }
    }
}
