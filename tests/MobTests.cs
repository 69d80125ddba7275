// Mobs and pets: placed per chunk by biome, moved by their behaviour tree, and near one the mob
// interaction module pets, follows, rides and chats.
using System.Linq;
using Common.Managers;
using Common.Model;
using Common.Utils;
using Menu;
using Mobs;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks how mobs are placed, how they move, and how players tame, ride, chat with and save them,
/// all by driving the running game with text commands and reading its scene objects. Play enters
/// gameplay. MobInView then takes the mob nearest the player, freezes its behaviour and physics,
/// and sets it in front of the camera so the interaction buttons appear for it. Tests that need the
/// mob to act again turn shouldUpdateBehavior back on after arranging the scene. The restart tests
/// send OnApplicationQuit before Game.Restart and then enter a world again before they look for the
/// pet.
/// </summary>
public class MobTests
{
    // Gameplay with the first-play tutorial pages read, so game time runs.
    static PlayerController Play()
    {
        // At most five clicks on rightButton page through the tutorial. If the tutorial is still
        // open after that, the loop still ends and the GameplayState assert fails instead of the
        // test hanging.
        StateMachineManager machine = Game.Play();
        for (int i = 0; i < 5 && machine.IsCurrentStateA<MultiPageTutorialState>(); i++)
        {
            Game.Run("click rightButton");
        }
        Assert.True(machine.IsCurrentStateA<GameplayState>());
        return WorldSupervisor.instance.GetPlayerScript();
    }

    static Mob[] Mobs()
    {
        // Unity's FindObjectsOfType returns only active objects, so mobs in deactivated chunks are
        // not in this array.
        return Object.FindObjectsOfType<Mob>();
    }

    // The nearest mob, held still just beyond the player where the camera looks, so the player sees it.
    static Mob MobInView(PlayerController player, float petLevel = 0f)
    {
        // First throws if the scene has no mob at all, so every test that uses this needs at least
        // one spawned mob.
        Mob mob = Mobs().OrderBy(m => Vector3.Distance(m.transform.position, player.playerObject.transform.position)).First();
        // This is the ray through the centre of the viewport, where the camera looks.
        Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
        // The mob goes 2 m beyond the player along that ray. For example, with the camera 6 m from
        // the player, the mob sits 8 m along the ray.
        float toPlayer = Vector3.Distance(Camera.main.transform.position, player.playerObject.transform.position);
        // Behaviour, navigation and physics are all stopped so the mob neither walks off nor falls
        // during the check. shouldChangeKinematic is cleared so the kinematic flag set next stays
        // as set.
        mob.shouldUpdateBehavior = false;
        mob.navigator.ForceEndMovement();
        mob.shouldChangeKinematic = false;
        mob.body.isKinematic = true;
        // 0 leaves the mob untamed, TAMED_LEVEL makes it tamed, and TAMED_LEVEL - 0.1 leaves it
        // one short hold from tamed.
        mob.GetComponent<Pettable>().petLevel = petLevel;
        mob.transform.position = ray.GetPoint(toPlayer + 2f) - Vector3.up * 0.5f;
        // The half second lets the HUD react to the mob now in view before the caller reads the
        // screen.
        Game.Run("wait 0.5");
        return mob;
    }

    [Fact]
    public void ChunksGetMobsOfTheirBiomesThatWanderAround()
    {
        Play();
        Assert.Contains("Cow(Clone) at", Game.Run("find Cow"));
        MobsSupervisor supervisor = WorldSupervisor.instance.mobSupervisor;
        Mob[] mobs = Mobs();
        // Each mob's recorded biome must be one of the biomes the supervisor lists for that kind
        // of mob.
        Assert.All(mobs, m => Assert.Contains(m.runtimeData.biom, supervisor.GetInfoByName(m.runtimeData.mobName).bioms));

        // The positions are captured in the same order as mobs, so index i in the check below
        // pairs each mob with its own start.
        Vector3[] before = mobs.Select(m => m.transform.position).ToArray();
        Game.Run("wait 15");
        // Among active mobs that moved more than 1 m in 15 s, at least one must have a navigator.
        // If no mob moved, the assert fails.
        Assert.Contains(mobs.Where((m, i) => m.gameObject.activeInHierarchy && Vector3.Distance(before[i], m.transform.position) > 1f), m => m.navigator != null);
    }

    // A mob placed on a far chunk's coarse ground (the one deepest under the map's heights) is set on
    // the finer ground as the player comes near, so it stands there instead of falling through.
    [Fact]
    public void AFarChunksMobStandsOnTheGroundOnceThePlayerIsNear()
    {
        PlayerController player = Play();
        WorldSupervisor world = WorldSupervisor.instance;
        Mob mob = Mobs().Where(m => m.body.isKinematic && m.GetComponentInParent<Chunk>().currentLodNumber > 0)
            .OrderBy(m => m.transform.position.y - world.sectorKeeper.GetHeightReal(world.GetDataPosition(m.transform.position))).First();
        // The player goes 10 m aside on two axes and 20 m above the mob: close enough to it, but
        // not on top of it.
        player.playerObject.transform.position = mob.transform.position + new Vector3(-10f, 20f, 10f);
        Game.Run("wait 3");
        RaycastHit ground;
        // The ray starts 50 m above the mob and runs 100 m down on the terrain layer only. The mob
        // must be non-kinematic and within 0.2 m of the hit point.
        Assert.True(Physics.Raycast(mob.transform.position + Vector3.up * 50f, Vector3.down, out ground, 100f, LayerConst.GetTerrainLayerMask()));
        Assert.False(mob.body.isKinematic);
        Assert.InRange(mob.transform.position.y - ground.point.y, -0.2f, 0.2f);
    }

    // Something ahead that is not terrain turns the mob away.
    [Fact]
    public void AMobTurnsAwayFromAnObstacleAhead()
    {
        PlayerController player = Play();
        Mob mob = MobInView(player);
        Quaternion facing = mob.transform.rotation;
        // A bare 3 × 3 × 0.5 box collider on the default layer, so it is not terrain.
        GameObject wall = new GameObject("Wall", typeof(BoxCollider));
        wall.GetComponent<BoxCollider>().size = new Vector3(3f, 3f, 0.5f);
        // The wall is centred on the forward obstacle indicator, so it overlaps whatever that
        // probe checks.
        wall.transform.position = mob.forwardObstacleIndicator.transform.position;
        // Behaviour is turned back on because MobInView stopped it. After one second the mob's
        // facing must differ by more than 10 degrees.
        mob.shouldUpdateBehavior = true;
        Game.Run("wait 1");
        Assert.True(Quaternion.Angle(facing, mob.transform.rotation) > 10f);
    }

    [Fact]
    public void HoldingPetTamesTheMobThenItFollowsThePlayer()
    {
        PlayerController player = Play();
        Mob mob = MobInView(player);
        // At pet level 0 the pet image shows and no follow button is offered yet.
        Assert.Contains("image petButton pet", Game.Screen());
        Assert.DoesNotContain("button followButton", Game.Screen());

        // Three seconds of holding raise the pet level from 0 to tamed, and the follow button then
        // appears.
        Game.Run("hold petButton 3");
        Assert.True(mob.GetComponent<Pettable>().isTamed);
        Assert.True(mob.GetComponent<Pettable>().tamedIndicator.activeSelf);
        Assert.Contains("button followButton", Game.Screen());

        Game.Run("click followButton");
        Assert.True(mob.isFollowingPlayer);
        // MobInView stopped the behaviour, so it must be restarted before following can move the
        // mob.
        mob.shouldUpdateBehavior = true;
        Game.Run("stick 0 -1 0.6");
        // The gap is measured after the player has walked away. After six seconds the mob must
        // have closed it by more than 2 m.
        float away = Vector3.Distance(mob.transform.position, player.playerObject.transform.position);
        Game.Run("wait 6");
        Assert.True(Vector3.Distance(mob.transform.position, player.playerObject.transform.position) < away - 2f);
    }

    // A pet set 1 m into the ground (as after a dismount on a slope) is lifted onto it and follows, not falling through.
    [Fact]
    public void APetStartingInTheGroundIsLiftedOntoItAndFollows()
    {
        PlayerController player = Play();
        // Starting tamed, the follow button is there without petting.
        Mob mob = MobInView(player, Pettable.TAMED_LEVEL);
        Assert.True(Physics.Raycast(mob.transform.position + Vector3.up * 50f, Vector3.down, out RaycastHit ground, 100f, LayerConst.GetTerrainLayerMask()));
        // The pet is set 1 m under the terrain point found straight below it.
        mob.transform.position = ground.point - Vector3.up;
        // Physics is turned back on, so without a lift the pet would fall.
        mob.body.isKinematic = false;
        mob.shouldUpdateBehavior = true;
        Game.Run("click followButton");
        Game.Run("wait 3");
        Assert.True(Physics.Raycast(mob.transform.position + Vector3.up * 50f, Vector3.down, out ground, 100f, LayerConst.GetTerrainLayerMask()));
        Assert.InRange(mob.transform.position.y - ground.point.y, -0.2f, 0.2f);
    }

    // A tamed mob is kept as a pet: after a restart it stands where it was, still tamed.
    [Fact]
    public void ATamedMobComesBackAfterARestart()
    {
        PlayerController player = Play();
        // The level is just under tamed, so a one-second hold is enough to tame the mob.
        Mob mob = MobInView(player, Pettable.TAMED_LEVEL - 0.1f);
        Game.Run("hold petButton 1");
        // Only the horizontal position is compared after the restart; height is dropped with
        // WithY(0).
        Vector3 at = mob.transform.position.WithY(0f);
        // Quit is broadcast as on exit, before the restart, so the pet's state is written first.
        EngineHost.Broadcast("OnApplicationQuit");

        Game.Restart();
        Game.Run("click Play");
        // The tap on the world list enters the world again, as in PlayerTests.StartGameplay.
        Game.Run("tap 400 300");
        Game.Run("wait 3");
        // Single requires exactly one tamed mob after reload.
        Mob pet = Mobs().Single(m => m.GetComponent<Pettable>().isTamed);
        Assert.True(Vector3.Distance(at, pet.transform.position.WithY(0f)) < 3f);
    }

    [Fact]
    public void ATamedMobCarriesThePlayerUntilDismount()
    {
        PlayerController player = Play();
        Mob mob = MobInView(player, Pettable.TAMED_LEVEL);
        // The ride button is offered because the mob starts at TAMED_LEVEL.
        Game.Run("click rideButton");
        Assert.Equal(PlayerMovement.MovementMode.Riding, player.currentMovementMode);
        Assert.Contains("button dismountButton", Game.Screen());

        Vector3 mobStart = mob.transform.position;
        Vector3 playerStart = player.playerObject.transform.position;
        Game.Run("stick 0 1 1");
        Vector3 moved = player.playerObject.transform.position - playerStart;
        Assert.True(moved.magnitude > 2f);
        // The mob's displacement must match the player's within 0.5 m, so the two moved as one.
        Assert.True(Vector3.Distance(mob.transform.position - mobStart, moved) < 0.5f);

        Game.Run("click dismountButton");
        Assert.Equal(PlayerMovement.MovementMode.Walking, player.currentMovementMode);
        Assert.False(mob.GetComponent<Rideable>().isMounted);
        // After dismount, the mob's parent must be a chunk again.
        Assert.NotNull(mob.transform.parent.GetComponent<Chunk>());
    }

    [Fact]
    public void ChatOpensTheChatWithTheMobThatAnswers()
    {
        PlayerController player = Play();
        Mob mob = MobInView(player);
        Game.Run("click chatButton");
        Assert.True(Manager.Get<StateMachineManager>().IsCurrentStateA<ChatBotState>());
        // The chat opens with a greeting that names the mob's bot.
        Assert.Contains("Hi! I am " + mob.GetComponent<Chattable>().botName, Game.Screen());

        // The text is written straight into the input field instead of being typed.
        Object.FindObjectOfType<ChatBotStateConnector>().messageInput.text = "Hello there";
        Game.Run("click sendButton");
        Assert.Contains("You: Hello there", Game.Screen());
        // Two non-player messages are the greeting and the answer to "Hello there".
        Assert.Equal(2, mob.GetComponent<Chattable>().rememberedMessages.Count(m => !m.player));

        Game.Run("click closeButton");
        Assert.True(Manager.Get<StateMachineManager>().IsCurrentStateA<GameplayState>());
    }

    // A chunk's mobs, once made, are the ones the provider gives for it again, not a new random set.
    [Fact]
    public void AChunksMobsOnceMadeAreGivenForItAgain()
    {
        Play();
        WorldSupervisor world = WorldSupervisor.instance;
        Chunk chunk = Mobs().First().GetComponentInParent<Chunk>();
        // A fresh provider with its own new keeper, so it starts with no data from the running
        // game. Six to seven mobs are requested per chunk.
        RandomMobData provider = new RandomMobData { randMin = 6, randMax = 7 };
        provider.Init(new MobDataKeeper(), world.mobSupervisor);
        // These are the chunk's biome colours, which the provider places mobs by.
        Color[,] biomes = chunk.GetOrCreateChunkData().colors;
        int size = world.GetWorldConfig().dataSize;
        // Each mob becomes its name plus position, joined with ";". Comparing the strings compares
        // the whole list, in order.
        string first = string.Join(";", provider.GetOrCreateMobsForData(chunk.index, biomes, size).Select(m => m.mobName + m.placePosition));
        // A non-empty string shows the first call made at least one mob.
        Assert.NotEqual("", first);
        Assert.Equal(first, string.Join(";", provider.GetOrCreateMobsForData(chunk.index, biomes, size).Select(m => m.mobName + m.placePosition)));
    }

    // A saved pet of a kind the game no longer has is left out; the pet saved after it comes back.
    [Fact]
    public void APetOfAKindNoLongerThereIsLeftOutAndTheNextComesBack()
    {
        PlayerController player = Play();
        MobInView(player, Pettable.TAMED_LEVEL - 0.1f);
        Game.Run("hold petButton 1");
        EngineHost.Broadcast("OnApplicationQuit");
        // Single requires exactly one pet-module save key whose saved chunk holds objects.
        string key = WorldPlayerPrefs.get.ToSerializableSettings().strings.Keys.Single(k => k.StartsWith("savetransforms.STPetModule.")
            && JSONHelper.Deserialize<AbstractSTModule.SavedChunk>(WorldPlayerPrefs.get.GetString(k)).objects.Count > 0);
        AbstractSTModule.SavedChunk saved = JSONHelper.Deserialize<AbstractSTModule.SavedChunk>(WorldPlayerPrefs.get.GetString(key));
        // Round-tripping the first saved pet through JSON gives a separate settings object to
        // edit.
        SerializableSettings gone = JSONHelper.Deserialize<SerializableSettings>(JSONHelper.ToJSON(saved.objects[0], 0, false));
        // The copy's prefab name is changed to a kind the game does not have.
        gone.strings[AbstractSTModule.PREFAB_NAME] = "Unicorn";
        // The copy is inserted at index 0, so it is read before the real pet.
        saved.objects.Insert(0, gone);
        WorldPlayerPrefs.get.SetString(key, JSONHelper.ToJSON(saved, 0, false));
        // The edited save is written and saved before the restart reads it.
        WorldPlayerPrefs.get.Save();

        Game.Restart();
        Game.Run("click Play");
        Game.Run("tap 400 300");
        Game.Run("wait 3");
        // Exactly one tamed mob must come back: the real pet after the unknown kind.
        Assert.Single(Mobs(), m => m.GetComponent<Pettable>().isTamed);
    }
}
