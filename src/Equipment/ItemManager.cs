/*
 * The items side of the game: the item container, the player's items and district gather goals,
 * and gathering (collection distance, gather time, the cooldown of each gathered resource). The
 * player's items, goals and cooldowns are kept per world, so they are read again when gameplay
 * starts. It also hosts coroutines for the gathering action.
 */
using Common.Managers;
using Gameplay;
using UnityEngine;

namespace Equipment
{
    public class ItemManager : Manager, IGameCallbacksListener
    {
        public ItemContainer itemContrainer;
        public ItemPack startingPack;
        public bool resourcesGatherable = true;
        // How far from a resource the player stands while gathering.
        public float collectionDistance = 1.5f;
        // Seconds before a gathered resource can be gathered again.
        public float collectableCooldown = 120f;

        public PlayerItems playerItems;
        public PlayerGoals playerGoals;
        public CollectableKeeper collectableKeeper;

        public override void Init()
        {
            Load();
            Manager.Get<GameCallbacksManager>().RegisterListener(this);
        }

        private void Load()
        {
            playerItems = PlayerItems.Init(startingPack);
            playerGoals = PlayerGoals.Init();
            collectableKeeper = CollectableKeeper.Load();
        }

        public float GetCollectionDistance()
        {
            return collectionDistance;
        }

        public float GetGatherTime(Collectable collectable)
        {
            return Manager.Get<ModelManager>().resourcesSettings.GetResourcesGatherTime();
        }

        public void CollectItem(CollectableInteractable collectable, Item item, int count)
        {
            playerItems.AddItem(item.itemName, count);
            playerGoals.ReportDistrict(collectable.GetDistrict(), item.itemName, count);
            collectableKeeper.StartCooldown(collectable.GetId(), collectableCooldown);
        }

        public void OnGameSavedFrequent()
        {
        }

        public void OnGameSavedInfrequent()
        {
        }

        public void OnGameplayStarted()
        {
            Load();
        }

        public void OnGameplayRestarted()
        {
            Load();
        }

        public void OnGameplayFinishedWaiting()
        {
        }
    }
}
