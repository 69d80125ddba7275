// The skins the player can wear. An index past either end wraps around to the other.
using System.Collections.Generic;
using Common.Managers;

namespace Skins
{
    public class SkinManager : Manager
    {
        public List<Skin> skins = new List<Skin>();

        public Skin GetSkinByIndex(ref int index)
        {
            if (skins.Count == 0)
            {
                return null;
            }
            index = ((index % skins.Count) + skins.Count) % skins.Count;
            return skins[index];
        }
    }
}
