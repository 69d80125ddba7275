// The tabs of the category panel.
public enum CategoryState
{
    BUILD,
    GUIDE,
    MANAGE,
    MARKET,
    WORLDS
}
