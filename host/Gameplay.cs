// The "Gameplay" scene: the world supervisor with its parts, the player and the gameplay managers.
using UnityEngine;

namespace Host
{
    public static class Gameplay
    {
        public static void Build()
        {
            PlayerRig.Build();
        }
    }
}
