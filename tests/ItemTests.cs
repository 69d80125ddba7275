/*
 * Tests for the player's items, the HUD, the bag, coins and experience. Some tests drive the game
 * through screen commands, and others call the managers directly and read their fields.
 */
using System;
using System.Linq;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;
using Xunit;

public class ItemTests
{
    [Fact]
    public void GatheringATreeAddsWoodAndPutsTheTreeOnCooldown()
    {
        StateMachineManager machine = Game.Start();
        Game.Run("click Play");
        Game.Run("tap 400 300");
        EngineHost.Run(1.7f);
        Game.ClosePages();
        Assert.IsType<GameplayState>(machine.currentState);
        // Back, then left to stand before the generated tree nearest the start.
        Game.Run("stick 0 -1 0.6");
        Game.Run("wait 1");
        Game.Run("stick -1 0 0.35");
        Game.Run("wait 1");
        // The starting pack gives 5 Wood, so the one gathered must make it 6.
        Assert.Contains("button interactionButton", Game.Screen());
        Assert.Contains("items Wood 5,", Game.Screen());

        Game.Run("click interactionButton");
        // After the gathering, the interact icon shows as disabled while the tree cools down.
        EngineHost.Run(3f);
        string screen = Game.Screen();
        Assert.Contains("items Wood 6,", screen);
        Assert.Contains("image icons interactDisabled", screen);
        Game.Run("click BagMenu");
        Assert.Contains("text count \"6\"", Game.Screen());
    }

    [Fact]
    public void TheHudShowsCoinsTheMainResourcesAndTheLevel()
    {
        Game.Play();
        Game.ClosePages();
        Manager.Get<ItemManager>().playerItems.AddItem("Metal", 2);
        // 130 experience passes the 100 needed for level 2. The frame that follows lets the HUD
        // redraw before the screen is read.
        Manager.Get<ExperienceManager>().IncreaseExperience(130);
        EngineHost.Frame();

        string screen = Game.Screen();
        // The 500 coins are the starting amount, and the 2 Metal are the ones added above.
        Assert.Contains("image resourceIcon Coin\n      text resourceCostText \"500\"", screen);
        Assert.Contains("image resourceIcon Metal\n      text resourceCostText \"2\"", screen);
        Assert.Contains("text levelText \"LVL 2\"", screen);
        Assert.Contains("slider levelSlider 170 of 0..200", screen);
    }

    [Fact]
    public void AHutPlaysItsAnimationWithoutTheHudThenGameplayReturns()
    {
        StateMachineManager machine = Game.Play();
        Game.ClosePages();
        // Starts the first hut's animation directly. For its length the state machine is in
        // EmptyState and the HUD's playerBar is gone, and 2.5 s in all brings gameplay back.
        UnityEngine.Object.FindObjectsOfType<ActivateAnimationInteractable>().First().Interact();
        EngineHost.Run(1.5f);
        Assert.IsType<EmptyState>(machine.currentState);
        Assert.DoesNotContain("button playerBar", Game.Screen());
        EngineHost.Run(1f);
        Assert.IsType<GameplayState>(machine.currentState);
        Assert.Contains("button playerBar", Game.Screen());
    }

    [Fact]
    public void BagListsTheStartingPackAndClosesWithItsButton()
    {
        StateMachineManager machine = Game.Start();
        // Opens the bag from the title, with no gameplay running. The state list then reads
        // TitleState > BagState, and closing it returns to the title.
        new GameplayMenuButtons().OpenBagState();
        EngineHost.Frame();

        string screen = Game.Screen();
        Assert.Contains("states TitleState > BagState", screen);
        Assert.Contains("text itemName \"Wood\"", screen);
        Assert.Contains("text count \"5\"", screen);
        Assert.Contains("text itemName \"Water\"", screen);
        Assert.Contains("text count \"3\"", screen);
        Assert.Contains("image icon Wood", screen);
        Game.Run("click CloseButton");
        Assert.IsType<TitleState>(machine.currentState);
    }

    [Fact]
    public void APurchaseWithTooFewCoinsOffersCoinsForAVideo()
    {
        StateMachineManager machine = Game.Start();
        SoftCurrencyManager coins = Manager.Get<SoftCurrencyManager>();
        Assert.Equal(500, coins.softCurrency);
        bool bought = false;
        // 500 covers 400, so the callback runs and leaves 100.
        coins.TryToBuySomething(400, () => bought = true);
        Assert.True(bought);
        Assert.Equal(100, coins.softCurrency);

        // The callback throws, so the test fails if a purchase of 150 with 100 coins ever runs it.
        coins.TryToBuySomething(150, () => throw new InvalidOperationException("bought without the coins"));
        EngineHost.Frame();
        Assert.Equal(100, coins.softCurrency);
        Assert.IsType<GetForAdPopupState>(machine.currentState);
        Assert.Contains("WATCH AD TO GET 100 COINS!", Game.Screen());
        // Watching the video adds 100 coins, 100 to 200, and closes the popup back to the title.
        Game.Run("click watch");
        EngineHost.Run(0.5f);
        Assert.Equal(200, coins.softCurrency);
        Assert.IsType<TitleState>(machine.currentState);
    }

    [Fact]
    public void ExperienceRaisesTheLevelAndCarriesTheRestOver()
    {
        Game.Start();
        ExperienceManager experience = Manager.Get<ExperienceManager>();
        int levelUps = 0;
        int shown = -1;
        experience.onLevelUpCallbacks += () => levelUps++;
        Action<int, int> onIncrease = (amount, current) => shown = current;
        // The event is static, so the handler is removed in the finally block; otherwise it would
        // still run in later tests in the same process.
        ExperienceManager.onExpIncrease += onIncrease;
        try
        {
            // An increase of zero does not raise the event: shown stays -1.
            experience.IncreaseExperience(0);
            Assert.Equal(-1, shown);
            experience.IncreaseExperience(80);
            Assert.Equal((1, 80, 0), (experience.level, experience.currentExperience, levelUps));
            // 100 to reach level 2, then 200 to reach level 3: 80 + 250 = 330 = 100 + 200 + 30.
            experience.IncreaseExperience(250);
            Assert.Equal((3, 30, 1, 30), (experience.level, experience.currentExperience, levelUps, shown));
            // The thresholds grow 100, 200, and then 300 from level 3.
            Assert.Equal(300, experience.experienceNeededToNextLevel);
        }
        finally
        {
            ExperienceManager.onExpIncrease -= onIncrease;
        }
    }

    [Fact]
    public void ItemsAreCountedDecreasedAndBoughtOnlyWhenThePlayerHasEnough()
    {
        Game.Start();
        ItemManager items = Manager.Get<ItemManager>();
        PlayerItems player = items.playerItems;
        Item wood = items.itemContrainer.GetItem("Wood");
        Item stone = items.itemContrainer.GetItem("Stone");

        // 5 Wood from the starting pack is enough for 5 but not for 6, and an item the player
        // lacks, Egg, fails even for 1.
        Assert.True(player.HaveItemCount(new ItemEntry(wood, 5)));
        Assert.False(player.HaveItemCount(new ItemEntry(wood, 6)));
        Assert.False(player.HaveItemCount(new ItemEntry(items.itemContrainer.GetItem("Egg"), 1)));

        bool bought = false;
        // The call with 3 does not run the callback, and the one with 2 does. Afterwards the
        // player holds one Stone and two Metal.
        player.BuyItem("Metal", new ItemEntry(stone, 2), 3, () => bought = true);
        Assert.False(bought);
        player.BuyItem("Metal", new ItemEntry(stone, 2), 2, () => bought = true);
        Assert.True(bought);
        Assert.Equal((1, 2), (player.ItemCount(stone), player.ItemCount("Metal")));

        // Taking 9 from 5 Wood leaves 0, not a negative count, and a null item counts as 0.
        player.DecreaseItem("Wood", 9);
        Assert.Equal(0, player.ItemCount(wood));
        Assert.Equal(0, player.ItemCount((Item)null));
        // The counts are kept: a new session reads them back instead of the starting pack.
        Assert.Equal(2, PlayerItems.Init(items.startingPack).ItemCount("Metal"));
        Assert.Equal(0, PlayerItems.Init(items.startingPack).ItemCount("Wood"));
    }
}
