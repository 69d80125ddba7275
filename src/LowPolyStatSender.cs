/*
 * Defines one analytics event class per game action, each deriving from LowPolyStat. Creating an
 * instance is the whole act of sending. The base constructor stamps the event id, a gold figure
 * and the current world index. The derived constructor then fills its own fields and calls
 * statsManager.EnqueueStat(this) as its last step, so callers only write new XStat(...). The
 * object is already queued when the constructor returns.
 */
using UnityEngine;
using System;

internal class LowPolyStatSender
{
    private static Common.Managers.StatsManager _statsManager;
    /// <summary>
    /// The StatsManager is looked up through Manager.Get on first access and cached in the static
    /// field. If the lookup yields null, it is retried on the next access.
    /// </summary>
    public static Common.Managers.StatsManager statsManager
    {
        get {
            if (_statsManager == null) {
                _statsManager = Common.Managers.Manager.Get<Common.Managers.StatsManager>();
            }
            return _statsManager;
        }
    }

    public class LowPolyStat : Common.Managers.StatsManager.Stat {
        public int gold;
        public int gold_delta;
        public int world_id;

        /// <summary>
        /// gold is the current soft currency plus gold_delta; for example, a balance of 100 and a
        /// delta of -30 report 70. world_id falls back to 0 when no WorldManager is registered.
        /// </summary>
        public LowPolyStat(string serversideId, int gold_delta) {
            this.serversideId = serversideId;
            this.gold = Common.Managers.Manager.Get<SoftCurrencyManager>().softCurrency + gold_delta;
            this.gold_delta = gold_delta;
            this.world_id = Common.Managers.Manager.Contains<WorldManager>() ?
                Common.Managers.Manager.Get<WorldManager>().CurrentWorldIndex : 0;
        }
    }

    public class BuildingBoughtStat : LowPolyStat {
        public int building_level;
        public bool is_home;
        public string building_name;
        public string building_character;

        /// <summary>
        /// is_home is computed here instead of being passed in. It is true only when a WorldManager
        /// exists and the player stands in the world's starting polygon.
        /// </summary>
        public BuildingBoughtStat(int building_level, string building_name, string building_character, int gold_delta)
        : base("lowpolyBuildingBought", gold_delta) {
            this.building_level = building_level;
            if (Common.Managers.Manager.Contains<WorldManager>()) {
                // The player position maps to a chunk index using the configured chunk size. The
                // chunk and position then give a district id, which is compared with
                // startingPolygonId.
                var playerPosition = WorldSupervisor.instance.GetPlayerPosition();
                var chunkIndex = ChunkIndex.GetFromPosition(playerPosition, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk);
                var playerPolygonId = WorldSupervisor.instance.sectorKeeper.GetDistrictFromChunkAndPosition(chunkIndex, playerPosition);
                this.is_home = WorldSupervisor.instance.GetWorldConfig().startingPolygonId == playerPolygonId;
            }
            else {
                this.is_home = false;
            }
            this.building_name = building_name;
            this.building_character = building_character;
            // Enqueueing comes last so every field is set before the stat is queued. The other
            // constructors follow the same order.
            statsManager.EnqueueStat(this);
        }
    }

    public class ResourceGatherStat : LowPolyStat {
        public int resource_amount;
        public string resource_name;
        public int resource_depth;

        /// <summary>
        /// A gold_delta of 0 makes gold the plain current balance.
        /// </summary>
        public ResourceGatherStat(int resource_amount, string resource_name, int resource_depth)
        : base("lowpolyResourceGather", 0) {
            this.resource_amount = resource_amount;
            this.resource_name = resource_name;
            this.resource_depth = resource_depth;
            statsManager.EnqueueStat(this);
        }
    }

    public class LevelUpStat : LowPolyStat {
        public int playerLevel;

        /// <summary>
        /// Its event id lacks the lowpoly prefix the other events in this file use.
        /// </summary>
        public LevelUpStat(int level)
        : base("levelUp", 0) {
            this.playerLevel = level;
            statsManager.EnqueueStat(this);
        }
    }

    public class LandBoughtStat : LowPolyStat {
        public LandBoughtStat(int gold_delta)
        : base("lowpolyLandBought", gold_delta) {
            statsManager.EnqueueStat(this);
        }
    }

    public class QuestStat : LowPolyStat {
        public string quest_status;
        public bool quest_story;

        public QuestStat(string quest_status, bool quest_story, int gold_delta)
        : base("lowpolyQuest", gold_delta) {
            this.quest_status = quest_status;
            this.quest_story = quest_story;
            statsManager.EnqueueStat(this);
        }
    }  

    public class TeleportStat : LowPolyStat {
        public bool is_home;

        /// <summary>
        /// Unlike BuildingBoughtStat, is_home is taken from the caller, not derived from the player
        /// position.
        /// </summary>
        public TeleportStat(bool is_home)
        : base("lowpolyTeleportUsed", 0) {
            this.is_home = is_home;
            statsManager.EnqueueStat(this);
        }
    }

    public class MarketSellStat : LowPolyStat {
        public int resource_amount;
        public string resource_name;
        public int resource_price;
        public int resource_depth;

        /// <summary>
        /// The parameter order puts resource_depth before resource_price, unlike the field order,
        /// so positional calls must follow the parameters.
        /// </summary>
        public MarketSellStat(int resource_amount, string resource_name, int resource_depth, int resource_price, int gold_delta)
        : base("lowpolyMarketSellEvent", gold_delta) {
            this.resource_amount = resource_amount;
            this.resource_name = resource_name;
            this.resource_price = resource_price;
            this.resource_depth = resource_depth;
            statsManager.EnqueueStat(this);
        }
    }

    public class PettingStat : LowPolyStat {
        /// <summary>
        /// Events like this one carry nothing beyond the base fields and only enqueue themselves.
        /// </summary>
        public PettingStat () 
        : base("lowpolyPetting", 0) {
            statsManager.EnqueueStat(this);
        }
    }

    public class AdRequestStat : LowPolyStat {
        public string ad_request_purpose;

        /// <summary>
        /// The reported purpose is the enum member's name in lower case.
        /// </summary>
        public AdRequestStat (LowpolyAdReason ad_request_purpose, int gold_delta = 0)
        : base("lowpolyAdRequest", gold_delta) {
            this.ad_request_purpose = ad_request_purpose.ToString().ToLower();
            statsManager.EnqueueStat(this);
        }
    }

    public class MinigameFinishedStat : LowPolyStat {
        public string minigame_name;
        public bool success;

        public MinigameFinishedStat (string minigame_name, bool success, int gold_delta)
        : base("lowpolyFarmMinigameFinished", gold_delta) {
            this.minigame_name = minigame_name;
            this.success = success;
            statsManager.EnqueueStat(this);
        }
    }

    public class MapRewardClaimedStat : LowPolyStat {
        public MapRewardClaimedStat (int gold_delta)
        : base("lowpolyMapRewardClaimed", gold_delta) {
            statsManager.EnqueueStat(this);
        }
    }

    public class DistrictsVisitedStat : LowPolyStat {
        public int districts_visited;

        public DistrictsVisitedStat (int districts_visited)
        : base("lowpolyDistrictsVisited", 0) {
            this.districts_visited = districts_visited;
            statsManager.EnqueueStat(this);
        }
    }

    public class ClickedRemoveAdsStat : LowPolyStat {
        public ClickedRemoveAdsStat ()
        : base("lowpolyClickedRemoveAds", 0) {
            statsManager.EnqueueStat(this);
        }
    }
    public class AdsRemovedStat : LowPolyStat {
        public AdsRemovedStat ()
        : base("lowpolyAdsRemoved", 0) {
            statsManager.EnqueueStat(this);
        }
    }

    public class ClickedSeeOtherGamesStat : LowPolyStat {
        public ClickedSeeOtherGamesStat()
        : base("lowpolyClickedSeeOtherGames", 0) {
            statsManager.EnqueueStat(this);
        }
    }

    public class LowpolyPlaceableBought : LowPolyStat {
        public string placeable_name;
        public int placeable_level;

        public int wood;
        public int wood_delta;
        public int stone;
        public int stone_delta;
        public int iron;
        public int iron_delta;

        /// <summary>
        /// The wood, stone and iron totals and deltas are recorded exactly as passed. Only gold is
        /// derived in the base constructor.
        /// </summary>
        public LowpolyPlaceableBought(string placeable_name, int placeable_level, int wood, int wood_delta, int stone, int stone_delta, int iron, int iron_delta, int gold_delta)
        : base("lowpolyPlaceableBought", gold_delta) {
            this.placeable_name = placeable_name;
            this.placeable_level = placeable_level;

            this.wood = wood;
            this.wood_delta = wood_delta;
            this.stone = stone;
            this.stone_delta = stone_delta;
            this.iron = iron;
            this.iron_delta = iron_delta;
            
            statsManager.EnqueueStat(this);

        }
    }
}
