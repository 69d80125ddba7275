// What a map module is told by the map: the district the player selected and whether it is owned.
public interface IMapCallbacks
{
    void OnPolygonSelected(int polygonId, bool isOwned);
}
