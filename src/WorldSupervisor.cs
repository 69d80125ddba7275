// The world being played in the Gameplay scene. Its save folder is the data folder until a world
// sets its own.
using UnityEngine;

public class WorldSupervisor : MonoBehaviour
{
    private static string worldDirectory;

    public static string directory
    {
        get
        {
            return worldDirectory ?? Application.persistentDataPath;
        }
        set
        {
            worldDirectory = value;
        }
    }
}
