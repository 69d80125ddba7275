// Names the game: the folder of its pre-made world files under Resources/Data/SavedWorld/.
using Common.Managers;

public class ConnectionInfoManager : Manager
{
    public string gameName;
}
