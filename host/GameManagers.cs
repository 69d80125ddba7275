// The game's managers the "Managers" object holds beside the state machine, with the data assets they are given.
using UnityEngine;

namespace Host
{
    public static class GameManagers
    {
        public static void Add(GameObject managers)
        {
        }
    }
}
