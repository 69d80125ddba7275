// Stand-in for the ad reasons the analytics service knows.
public enum LowpolyAdReason
{
    TITLE_INTERSTITIAL,
    FLYING_PROMO,
    SOW_NOW_BUTTON,
    GET_GOLD,
    GET_TELEPORTS,
    BUILDING_SKIP,
    Unknown,
    COLLECT_NOW_BUTTON,
    REFILL_NOW_BUTTON,
    UPGRADE_NOW_BUTTON
}
