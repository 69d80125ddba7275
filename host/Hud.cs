// The gameplay HUD: GameplayState with its connector view and module prefabs, and the states it opens.
using UnityEngine;

namespace Host
{
    public static class Hud
    {
        public static void AddStates(Transform states)
        {
        }
    }
}
