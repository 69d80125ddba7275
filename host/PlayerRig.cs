// The player as the "Gameplay" scene holds it: body, controller, camera rig and graphic.
using UnityEngine;

namespace Host
{
    public static class PlayerRig
    {
        public static PlayerController Build()
        {
            return new GameObject("Player", typeof(PlayerController)).GetComponent<PlayerController>();
        }
    }
}
