/*
 * Shows the price and area of the selected map district and lets the player buy it with soft
 * currency when it is unowned and borders an owned district. A purchase charges landValue, stores
 * ownership in WorldPlayerPrefs, fences the loaded chunks and repaints the map. A shortfall
 * instead opens an ad popup that grants baseLandValue coins.
 */
using System;
using Common.Managers;
using Menu;
using UnityEngine;
using UnityEngine.UI;

public class BuyLandMapModule : MapModule
{
    public Button buyButton;
    public Text areaText;
    public Text priceText;

    private int selectedPolygonId;
    private bool isOwned;
    private WorldManager worldManager;

    public override void Init()
    {
        worldManager = Manager.Get<WorldManager>();
        buyButton.onClick.AddListener(() => OnBuyLand());
    }

    public override void OnPolygonSelected(int polygonId, bool isOwned)
    {
        priceText.text = worldManager.landValue.ToString();
        selectedPolygonId = polygonId;
        var polygonData = polygonSectorDrawer.polygonsData[selectedPolygonId];
        areaText.text = string.Format(Manager.Get<TranslationsManager>().GetText("map.module.buy.size", "Size {0} "), polygonData.area) + "m^2";
        // The module is shown only when a SoftCurrencyManager is registered, its chunksSold flag
        // is set and the district is unowned; a purchase sets isOwned, so the selection call at
        // its end hides the module.
        if (Manager.Contains<SoftCurrencyManager>() == true && Manager.Get<SoftCurrencyManager>().chunksSold && isOwned == false)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void OnBuyLand()
    {
        TranslationsManager translationsManager = Manager.Get<TranslationsManager>();
        // Nothing happens for owned districts or for ones without an owned neighbour.
        if (!polygonSectorDrawer.polygonsData[selectedPolygonId].isOwned && polygonSectorDrawer.IsNeighbourOwned(polygonSectorDrawer.polygonsData[selectedPolygonId]))
        {
            // Example: a landValue of 300 with 100 coins goes to the ad popup branch.
            if (Manager.Get<SoftCurrencyManager>().softCurrency >= worldManager.landValue)
            {
                new LowPolyStatSender.LandBoughtStat(-worldManager.landValue);
                Manager.Get<SoftCurrencyManager>().OnCurrencyChange(-worldManager.landValue);
                worldManager.OnLandBought();
                polygonSectorDrawer.polygonsData[selectedPolygonId].isOwned = true;
                // The key is BOUGHT_DISTRICT_KEY with the district id appended, and Save writes it
                // at once.
                WorldPlayerPrefs.get.SetBool(SectorKeeper.BOUGHT_DISTRICT_KEY + selectedPolygonId, true);
                WorldPlayerPrefs.get.Save();
                // The loaded chunks of the bought district put up its fence now.
                foreach (var index in WorldSupervisor.instance.sectorKeeper.discrictsToChunks[selectedPolygonId])
                {
                    Chunk chunk;
                    // Only chunks that chunkCreator currently holds are updated; unloaded ones are
                    // skipped.
                    if (WorldSupervisor.instance.chunkCreator.TryToGetChunk(index, out chunk))
                        chunk.SetChunkOwner();
                }
                polygonSectorDrawer.RecalculateColors();
                // Re-running selection rereads landValue into the price text after OnLandBought
                // and applies the visibility rule to the now owned district.
                OnPolygonSelected(selectedPolygonId, polygonSectorDrawer.polygonsData[selectedPolygonId].isOwned);
                refreshMap?.Invoke();
            }
            else
            {
                StateMachineManager stateMachine = Manager.Get<StateMachineManager>();
                GetForAdPopupState.GetForAdPopupStartParameter startParameter = new GetForAdPopupState.GetForAdPopupStartParameter();
                // The popup offers baseLandValue, not landValue, so one reward may not cover the
                // price; the player has to press buy again afterwards.
                startParameter.mainString = String.Format(Manager.Get<TranslationsManager>().GetText("popup.getcoinsforad.main", "Watch ad to get {0} coins!"), worldManager.baseLandValue).ToUpper();
                startParameter.headerString = Manager.Get<TranslationsManager>().GetText("popup.getcoinsforad.header", "Get More Coins!").ToUpper();
                startParameter.onAdWatched = () =>
                {
                    Manager.Get<SoftCurrencyManager>().OnCurrencyChange(worldManager.baseLandValue);
                    new LowPolyStatSender.AdRequestStat(LowpolyAdReason.GET_GOLD, worldManager.baseLandValue);
                    refreshMap?.Invoke();
                    // Closes the popup after the coins are granted and the map is refreshed.
                    Manager.Get<StateMachineManager>().PopState();
                };
                
                stateMachine.PushState<GetForAdPopupState>(startParameter);
            }
        }
    }
}
