// The player's avatar for the HUD: the picture of the skin the player wears.
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;

public class AvatarManager : Manager
{
    public List<Sprite> avatars = new List<Sprite>();

    public Sprite GetAvatarFromPlayer()
    {
        if (avatars.Count == 0)
        {
            return null;
        }
        int index = 0;
        if (WorldSupervisor.instance != null && WorldSupervisor.instance.GetPlayerScript() != null && WorldSupervisor.instance.GetPlayerScript().playerGraphic != null)
        {
            index = WorldSupervisor.instance.GetPlayerScript().playerGraphic.skinIndex;
        }
        return avatars[((index % avatars.Count) + avatars.Count) % avatars.Count];
    }
}
