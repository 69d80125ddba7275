// Badges, local notifications and toasts, through the scenes the start builds.
using System.Linq;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;
using WorldGenerator;
using Xunit;

/// <summary>
/// Drives UI badges, scheduled local notifications and the coin toast through the running game.
/// Play pages past the tutorial. GatherADistrictGoal waits for a district's collectables and then
/// collects everything its gather goal needs, which the map badge tests build on. Tap projects a
/// district's polygon centroid through the map camera to a screen tap. MapButton cuts the screen
/// text down to the Map button's part, so asserts see only what hangs under it. The other tests
/// call the managers directly and inspect device.scheduled, PlayerPrefs or badge transforms.
/// </summary>
public class NotificationTests
{
    // Gameplay past any tutorial page.
    static StateMachineManager Play()
    {
        StateMachineManager machine = Game.Play();
        // Pages are detected from the screen text, for at most ten clicks.
        for (int i = 0; i < 10 && Game.Screen().Contains("rightButton"); i++)
        {
            Game.Run("click rightButton");
        }
        Assert.IsType<GameplayState>(machine.currentState);
        return machine;
    }

    // A district whose gather goal is met by gathering its resources, as the player gathers them.
    static int GatherADistrictGoal()
    {
        ItemManager items = Manager.Get<ItemManager>();
        int district = -1;
        // Frames run, up to 300 of them, until some collectable reports a district of 0 or more
        // that has a gather goal. district stays -1 until then.
        for (int i = 0; i < 300 && district < 0; i++)
        {
            EngineHost.Frame();
            district = Object.FindObjectsOfType<CollectableInteractable>().Select(c => c.GetDistrict())
                .FirstOrDefault(d => d >= 0 && items.playerGoals.GetGatherGoal(d, true) != null, -1);
        }
        // If no district turned up in 300 frames, district is -1 here.
        GoalGather goal = items.playerGoals.GetGatherGoal(district, true);
        // Each needed item is collected in its full count from one resource of that district with
        // a matching item name.
        foreach (var need in goal.neededItems)
        {
            CollectableInteractable resource = Object.FindObjectsOfType<CollectableInteractable>().First(c => c.GetDistrict() == district && c.collectable.itemName == need.Key);
            items.CollectItem(resource, resource.collectable, need.Value);
        }
        return district;
    }

    static void Tap(MapState map, int district)
    {
        SimplePolygon polygon = map.polygonSectorDrawer.polygonsData[district];
        // The centroid's x plus 30000 and its y become a world point at height 0, which the map
        // camera turns into screen coordinates.
        Vector3 point = map.mapCamera.WorldToScreenPoint(new Vector3(30000f + (float)polygon.centroid.x, 0f, (float)polygon.centroid.y));
        // The point is rounded to whole pixels for the tap command.
        Game.Run("tap " + Mathf.RoundToInt(point.x) + " " + Mathf.RoundToInt(point.y));
    }

    // The HUD's Map button and what hangs under it on the screen.
    static string MapButton()
    {
        string screen = Game.Screen();
        int at = screen.IndexOf("button Map \"Map\"");
        // The slice ends at the next line that begins with two spaces and "button", or at the end
        // of the screen. For example, with the Map button at 100 and the next such line at 160,
        // the result is 60 characters.
        int next = screen.IndexOf("\n  button", at + 1);
        return screen.Substring(at, (next < 0 ? screen.Length : next) - at);
    }

    [Fact]
    public void AMetDistrictGoalBadgesTheMapButtonUntilItsRewardIsClaimed()
    {
        StateMachineManager machine = Play();
        int district = GatherADistrictGoal();
        // Meeting the goal activates a notification keyed "map.claim." plus the district number.
        Assert.Contains("map.claim." + district, Manager.Get<UINotificationManager>().activeNotifications);

        // The bag is opened and closed before the Map button's badge is read.
        Game.Run("click BagMenu");
        Game.Run("click CloseButton");
        Assert.Contains("Notification(Clone)", MapButton());

        Game.Run("click Map");
        MapState map = Assert.IsType<MapState>(machine.currentState);
        // The map shows a badge sprite too.
        Assert.Contains("NotificationSprite(Clone)", Game.Run("find NotificationSprite"));
        Tap(map, district);
        // The district's gift progress reads 100% once its goal is met.
        Assert.Contains("giftProgressText \"100%\"", Game.Screen());
        int coins = Manager.Get<SoftCurrencyManager>().softCurrency;
        Game.Run("click giftProgressButton");
        // Claiming must raise the coin count above its value before the claim.
        Game.Run("click claimButton");
        Assert.True(Manager.Get<SoftCurrencyManager>().softCurrency > coins);
        Game.Run("click CloseButton");
        EngineHost.Run(0.2f);

        Assert.IsType<GameplayState>(machine.currentState);
        // No badge of any kind may remain under the Map button after the claim.
        Assert.DoesNotContain("Notification", MapButton());
    }

    [Fact]
    public void TheMapBadgeStaysWhileItsAlertIsActive()
    {
        Play();
        GatherADistrictGoal();
        Game.Run("click BagMenu");
        Game.Run("click CloseButton");
        // Two bag round trips, each followed by 0.2 s of running, leave the badge in place.
        EngineHost.Run(0.2f);

        Game.Run("click BagMenu");
        Game.Run("click CloseButton");
        EngineHost.Run(0.2f);

        Assert.Contains("Notification(Clone)", MapButton());
    }

    [Fact]
    public void ABuildingSiteSchedulesItsDoneNotificationAndAnotherReplacesIt()
    {
        Play();
        LocalNotificationsManager device = Manager.Get<LocalNotificationsManager>();

        Game.Run("click Build");
        Game.Run("click buildButton");
        EngineHost.Run(1f);
        // Applying the placement starts the building site.
        Game.Run("click apply");
        EngineHost.Run(0.5f);

        // Exactly one notification is scheduled, with this body text.
        var first = Assert.Single(device.scheduled.Values);
        Assert.Equal("Your building is done!", first.body);
        // The id is stored in PlayerPrefs under a key built from the HenHouse timer key.
        string key = "notifcation.building.done." + Manager.Get<PlaceableManager>().GetByName("HenHouse").GetTimerKey();
        Assert.Equal(first.id, PlayerPrefs.GetInt(key));

        // Scheduling again for the same timer key, with 5, must replace the entry rather than add
        // one.
        NotificationKeeper.ScheduleBuildingNotification(Manager.Get<PlaceableManager>().GetByName("HenHouse").GetTimerKey(), 5);

        var second = Assert.Single(device.scheduled.Values);
        Assert.NotEqual(first.id, second.id);
        // The stored id now points at the new entry.
        Assert.Equal(second.id, PlayerPrefs.GetInt(key));
    }

    // The bank's full notification is scheduled once its half hour since the last one has passed,
    // and a request within the half hour leaves it as it is.
    [Fact]
    public void TheBankNotificationIsScheduledAfterItsHalfHourAndKeptWithinIt()
    {
        Play();
        LocalNotificationsManager device = Manager.Get<LocalNotificationsManager>();
        // The last schedule is set 31 minutes back, which is 1860 s and past the 1800 s half hour.
        NotificationKeeper.lastBankNotificationScheduled = Time.unscaledTime - 31 * 60f;

        NotificationKeeper.ScheduleBankNotification(600);
        var first = Assert.Single(device.scheduled.Values);
        Assert.Equal("Your bank is full!", first.body);

        // A second request right after the first leaves the single entry and its id unchanged.
        NotificationKeeper.ScheduleBankNotification(300);
        Assert.Equal(first.id, Assert.Single(device.scheduled.Values).id);
    }

    // A badge hangs on its target at the badge's own scale and leaves the target's size alone.
    [Fact]
    public void ABadgeLeavesItsTargetsScale()
    {
        Play();
        UINotificationManager notifications = Manager.Get<UINotificationManager>();
        RectTransform target = new GameObject("Target", typeof(RectTransform)).GetComponent<RectTransform>();
        target.localScale = new Vector3(2f, 2f, 2f);
        // Only the child key shop.upgrade is activated. A badge is still asked for under "shop"
        // and must come back non-null.
        notifications.ActivateNotification("shop.upgrade");

        GameObject badge = notifications.TryToAddNotification("shop", target, new Vector2(1f, 1f), true);

        Assert.NotNull(badge);
        Assert.Equal(new Vector3(2f, 2f, 2f), target.localScale);
        // The badge keeps a scale of one, while its target keeps the scale of 2 set above.
        Assert.Equal(Vector3.one, badge.transform.localScale);
    }

    // An alert badged on two targets, then gone and back, badges both targets again.
    [Fact]
    public void AnAlertBackAfterItWentBadgesEachOfItsTargetsAgain()
    {
        Play();
        UINotificationManager notifications = Manager.Get<UINotificationManager>();
        RectTransform first = new GameObject("First", typeof(RectTransform)).GetComponent<RectTransform>();
        RectTransform second = new GameObject("Second", typeof(RectTransform)).GetComponent<RectTransform>();
        notifications.ActivateNotification("shop.upgrade");
        Assert.NotNull(notifications.TryToAddNotification("shop.upgrade", first, new Vector2(1f, 1f), false));
        Assert.NotNull(notifications.TryToAddNotification("shop.upgrade", second, new Vector2(1f, 1f), false));

        // The notification is deactivated, frames run, and it is then reactivated before badges
        // are asked for again.
        notifications.DeactivateNotification("shop.upgrade");
        EngineHost.Run(0.2f);
        notifications.ActivateNotification("shop.upgrade");

        Assert.NotNull(notifications.TryToAddNotification("shop.upgrade", first, new Vector2(1f, 1f), false));
        Assert.NotNull(notifications.TryToAddNotification("shop.upgrade", second, new Vector2(1f, 1f), false));
    }

    [Fact]
    public void APaidStandWithTooFewCoinsShowsTheToastForItsSeconds()
    {
        Play();
        SoftCurrencyManager currency = Manager.Get<SoftCurrencyManager>();
        // The change is 5 minus the current coins, so the balance becomes exactly 5. For example,
        // 120 coins gives a change of -115.
        currency.OnCurrencyChange(5 - currency.softCurrency);
        // Up to 300 frames run, each after a 10 ms sleep, until a ThrowMinigame exists.
        for (int i = 0; i < 300 && Object.FindObjectOfType<ThrowMinigame>() == null; i++)
        {
            System.Threading.Thread.Sleep(10);
            EngineHost.Frame();
        }
        Game.Run("stick 1 0 0.5");
        EngineHost.Run(3.5f);

        Game.Run("click useButton");

        // Using the stand with too few coins leaves the balance at 5.
        Assert.Equal(5, currency.softCurrency);
        Assert.Contains("NOT ENOUGH COINS!", Game.Screen());
        // After 2.5 s more, the toast must be gone.
        EngineHost.Run(2.5f);
        Assert.DoesNotContain("NOT ENOUGH COINS!", Game.Screen());
    }
}
