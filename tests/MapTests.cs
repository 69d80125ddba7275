// The world map: districts drawn and selected, land bought, teleports, through the scenes the start builds.
using System.Linq;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;
using WorldGenerator;
using Xunit;

public class MapTests
{
    /// <summary>
    /// Fresh game into gameplay, then the Map button. The test fails unless the state is now a
    /// MapState, which is returned.
    /// </summary>
    static MapState OpenMap()
    {
        StateMachineManager machine = Game.Play();
        Game.Run("click Map");
        EngineHost.Run(0.2f);
        return Assert.IsType<MapState>(machine.currentState);
    }

    // A tap where the map camera shows the district's centre.
    static void Tap(MapState map, SimplePolygon district)
    {
        // The map camera sees the districts shifted 30000 on x, with the centroid's y as the world
        // z. The screen point is rounded to whole pixels for the tap command.
        Vector3 point = map.mapCamera.WorldToScreenPoint(new Vector3(30000f + (float)district.centroid.x, 0f, (float)district.centroid.y));
        Game.Run("tap " + Mathf.RoundToInt(point.x) + " " + Mathf.RoundToInt(point.y));
    }

    static SimplePolygon Start(MapState map)
    {
        // The starting district is looked up by the world config's startingPolygonId.
        return map.polygonSectorDrawer.polygonsData[WorldSupervisor.instance.GetWorldConfig().startingPolygonId];
    }

    // The neighbours of the starting district that can be bought, in order.
    static SimplePolygon[] ForSale(MapState map)
    {
        var drawer = map.polygonSectorDrawer;
        // Neighbour ids the drawer holds no data for are dropped before the lookup; then the owned
        // ones are removed, keeping the neighbour order.
        return Start(map).neighours.Where(drawer.polygonsData.ContainsKey).Select(id => drawer.polygonsData[id]).Where(p => !p.isOwned).ToArray();
    }

    static int Coins()
    {
        return Manager.Get<SoftCurrencyManager>().softCurrency;
    }

    static int Scrolls()
    {
        return Manager.Get<ItemManager>().playerItems.ItemCount("scroll.teleportation");
    }

    static Color Fill(MapState map, int id)
    {
        // A district's fill is read from the material colour of its mesh.
        return map.polygonSectorDrawer.polygonIdToDistrict[id].GetComponent<MeshRenderer>().material.color;
    }

    [Fact]
    public void TheMapButtonDrawsTheDistrictsIntoTheMapImageWithItsModules()
    {
        MapState map = OpenMap();

        MapStateConnector connector = Object.FindObjectOfType<MapStateConnector>();
        // The same RenderTexture is both the map camera's target and the UI image's texture, so
        // the image shows what the camera draws.
        Assert.Same(map.renderTexture, connector.realMap.texture);
        Assert.Same(map.renderTexture, map.mapCamera.targetTexture);
        SimplePolygon start = Start(map);
        Assert.Equal(start.id, map.polygonSectorDrawer.selectedPolygon);
        Assert.Equal(map.polygonSectorDrawer.colorOwned, Fill(map, start.id));
        // The first district for sale is drawn in colorNeighbourOwned, set apart from the owned
        // start.
        Assert.Equal(map.polygonSectorDrawer.colorNeighbourOwned, Fill(map, ForSale(map)[0].id));
        Assert.Contains("MapPointer(Clone)", Game.Run("find MapPointer"));
        Assert.Contains("MapBase(Clone)", Game.Run("find MapBase"));
        string screen = Game.Screen();
        Assert.Contains("teleportButton", screen);
        Assert.Contains("Back to base", screen);
        Assert.Contains("map district " + start.id + " owned", screen);
    }

    [Fact]
    public void ATapSelectsTheDistrictUnderItAndZoomStepsStopAtTheEnds()
    {
        MapState map = OpenMap();
        SimplePolygon next = ForSale(map)[0];

        Tap(map, next);

        Assert.Equal(next.id, map.polygonSectorDrawer.selectedPolygon);
        // The first neighbour is priced at 150.
        Assert.Contains("priceText \"150\"", Game.Screen());

        float size = map.mapCamera.orthographicSize;
        Game.Run("click zoomIn");
        // One zoom in makes the size 0.75 of the start. Eight zoom outs reach the upper end and
        // stop there, at 1.2 times the opening size.
        Assert.Equal(size * 0.75f, map.mapCamera.orthographicSize, 3);
        for (int i = 0; i < 8; i++)
        {
            Game.Run("click zoomOut");
        }
        Assert.Equal(size * 1.2f, map.mapCamera.orthographicSize, 3);
    }

    [Fact]
    public void ASecondFingerLeftAloneOnTheMapDragsIt()
    {
        MapState map = OpenMap();
        Vector3 before = map.mapCamera.transform.position;

        // The first finger has lifted: the one left is finger 1, the first in the touch list.
        EngineHost.SetTouches(new Touch { fingerId = 1, position = new Vector2(640, 360), phase = TouchPhase.Began });
        EngineHost.Frame();
        // The finger moves 620, 600, 580, dragging 60 px left, and the camera must end further
        // along +x.
        for (int x = 620; x >= 580; x -= 20)
        {
            EngineHost.SetTouches(new Touch { fingerId = 1, position = new Vector2(x, 360), phase = TouchPhase.Moved });
            EngineHost.Frame();
        }
        EngineHost.SetTouches(new Touch { fingerId = 1, position = new Vector2(580, 360), phase = TouchPhase.Ended });
        EngineHost.Frame();
        // With no touches set, later frames see no finger on the screen.
        EngineHost.SetTouches();

        Assert.True(map.mapCamera.transform.position.x > before.x, "camera at " + map.mapCamera.transform.position);
    }

    [Fact]
    public void ASectorOfWaterOnlyHasNoDistrictToSelect()
    {
        MapState map = OpenMap();
        SimpleSector water = new SimpleSector();
        // Builds a sector from only the current sector's polygons with biomeID 1.
        water.polygons = WorldSupervisor.instance.sectorKeeper.GetCurrentSector().sector.polygons.Where(p => p.biomeID == 1).ToList();
        Assert.NotEmpty(water.polygons);
        PolygonSectorDrawer drawer = map.polygonSectorDrawer;
        drawer.DrawSectorPolygons(water, Vector3.zero, true);

        // A lookup at the origin finds no district: it returns -1 and leaves the selection at -1.
        Assert.Equal(-1, drawer.FindAndSelectPoly(Vector2.zero));
        Assert.Equal(-1, drawer.selectedPolygon);
    }

    [Fact]
    public void ClosingTheMapReleasesItsImageAndOpeningItMakesANewOne()
    {
        MapState map = OpenMap();
        RenderTexture first = map.renderTexture;

        Game.Run("click CloseButton");
        EngineHost.Run(0.2f);
        Assert.IsNotType<MapState>(Manager.Get<StateMachineManager>().currentState);
        // Unity's == reports a destroyed object as null, so this checks that the old texture was
        // destroyed on close; Assert.Null would not see that.
        Assert.True(first == null);

        Game.Run("click Map");
        EngineHost.Run(0.2f);
        // The same MapState holds a new texture after it opens again, and the map image uses that
        // texture.
        Assert.True(map.renderTexture != null);
        Assert.Same(map.renderTexture, Object.FindObjectOfType<MapStateConnector>().realMap.texture);
    }

    [Fact]
    public void BuyingANeighbourPaysOwnsFencesAndRaisesTheNextPrice()
    {
        MapState map = OpenMap();
        SimplePolygon next = ForSale(map)[0];
        int fences = Object.FindObjectsOfType<Fence>().Length;

        Tap(map, next);
        Game.Run("click Buy land");
        EngineHost.Run(0.2f);

        Assert.True(next.isOwned);
        // 500 starting coins less the price of 150.
        Assert.Equal(500 - 150, Coins());
        Assert.Equal(map.polygonSectorDrawer.colorOwned, Fill(map, next.id));
        Assert.True(Object.FindObjectsOfType<Fence>().Length > fences);
        Tap(map, ForSale(map)[0]);
        // The next neighbour now costs 225, 1.5 times the first price.
        Assert.Contains("priceText \"225\"", Game.Screen());
    }

    [Fact]
    public void TheBuyButtonGivenOutIsTheOneOnTheMap()
    {
        MapState map = OpenMap();
        SimplePolygon next = ForSale(map)[0];
        Tap(map, next);

        // The object given out is the one on screen: invoking its button buys the selected
        // district.
        GameObject buy = map.GetBuyButton();

        Assert.True(buy.activeInHierarchy);
        buy.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(next.isOwned);
    }

    [Fact]
    public void BoughtLandIsStillOwnedWithItsFenceAfterARestart()
    {
        MapState map = OpenMap();
        SimplePolygon next = ForSale(map)[0];
        Tap(map, next);
        Game.Run("click Buy land");
        EngineHost.Run(0.2f);

        // A new process makes the island afresh, with nothing owned yet.
        foreach (SimplePolygon district in map.polygonSectorDrawer.polygonsData.Values)
        {
            // Clearing isOwned on the same district objects the test holds means that next.isOwned
            // after the restart can only come from the saved purchase.
            district.isOwned = false;
        }
        Game.Restart();
        Game.Run("click Play");
        Game.Run("tap 400 300");
        EngineHost.Run(3f);

        Assert.True(next.isOwned);
        Assert.True(Manager.Get<FenceManager>().polygonToFence.ContainsKey(next));
    }

    [Fact]
    public void AFenceOfLandNotYetOwnedIsPassedOverWhenFencesAreRegenerated()
    {
        MapState map = OpenMap();
        SimplePolygon next = ForSale(map)[0];
        // The first of the district's chunks that exists, for the fence to stand on.
        ChunkIndex loaded = WorldSupervisor.instance.sectorKeeper.discrictsToChunks[next.id].First(WorldSupervisor.instance.chunkCreator.ChunkExist);
        FenceManager fences = Manager.Get<FenceManager>();

        fences.FencePolygon(next, loaded);
        fences.RegenerateAll();

        // Regenerating passes over the district, which is not owned, so its fence gets no ropes.
        // The true argument counts inactive ones as well.
        Assert.Empty(fences.polygonToFence[next].GetComponentsInChildren<LineRenderer>(true));
    }

    [Fact]
    public void AHiddenFenceHidesItsRopesWithItsPoles()
    {
        Game.Play();
        FenceManager fences = Manager.Get<FenceManager>();
        // A district whose fence has ropes showing at the start of play.
        SimplePolygon start = fences.polygonToFence.Keys.First(p => fences.polygonToFence[p].GetComponentsInChildren<LineRenderer>().Length > 0);
        Fence fence = fences.polygonToFence[start];

        fences.SetFenceActive(start, false);

        Assert.Empty(fence.GetComponentsInChildren<LineRenderer>());
        // Hidden, the fence shows only its own transform. GetComponentsInChildren without its true
        // argument skips inactive children, so the poles and the ropes are both hidden.
        Assert.Equal(new[] { fence.transform }, fence.GetComponentsInChildren<Transform>());
        fences.SetFenceActive(start, true);
        Assert.NotEmpty(fence.GetComponentsInChildren<LineRenderer>());
    }

    [Fact]
    public void OnlyLandNextToOwnedLandIsSoldAndTooFewCoinsOffersCoinsForAVideo()
    {
        MapState map = OpenMap();
        var drawer = map.polygonSectorDrawer;
        // An unowned district with no owned neighbour; trying to buy it must change neither
        // ownership nor coins.
        SimplePolygon far = drawer.polygonsData.Values.First(p => !p.isOwned && !drawer.IsNeighbourOwned(p));

        Tap(map, far);
        Game.Run("click Buy land");
        Assert.False(far.isOwned);
        Assert.Equal(500, Coins());

        Tap(map, ForSale(map)[0]);
        Game.Run("click Buy land");
        Tap(map, ForSale(map)[0]);
        Game.Run("click Buy land");
        // Two purchases, 150 and then 225, leave 125, too few for the third, which opens the popup
        // offering coins for a video.
        Assert.Equal(500 - 150 - 225, Coins());
        SimplePolygon third = ForSale(map)[0];
        Tap(map, third);
        Game.Run("click Buy land");

        Assert.False(third.isOwned);
        Assert.IsType<GetForAdPopupState>(Manager.Get<StateMachineManager>().currentState);
    }

    [Fact]
    public void ATeleportScrollMovesThePlayerAndBackToBaseWithoutScrollsGivesSomeForAVideo()
    {
        MapState map = OpenMap();
        Vector3 home = WorldSupervisor.instance.GetPlayerObject().transform.position;
        SimplePolygon next = ForSale(map)[0];
        Tap(map, next);
        Game.Run("click Buy land");
        // Buying land gives one teleport scroll.
        Assert.Equal(1, Scrolls());

        Game.Run("click Teleport");

        // Teleport uses the scroll and moves the player more than 10 m. After 3 s the state
        // machine returns to gameplay.
        Assert.IsType<TeleporationState>(Manager.Get<StateMachineManager>().currentState);
        Assert.Equal(0, Scrolls());
        Vector3 there = WorldSupervisor.instance.GetPlayerObject().transform.position;
        Assert.True(Vector3.Distance(home, there) > 10f, "moved to " + there);
        EngineHost.Run(3f);
        Assert.IsType<GameplayState>(Manager.Get<StateMachineManager>().currentState);

        Game.Run("click Map");
        Game.Run("click Back to base");

        // With no scrolls, Back to base gives buyCount of them and returns the player to within 3
        // m of the starting place.
        Assert.Equal(TeleportMapModule.buyCount, Scrolls());
        Vector3 back = WorldSupervisor.instance.GetPlayerObject().transform.position;
        Assert.True(Vector3.Distance(home, back) < 3f, "back at " + back);
    }
}
