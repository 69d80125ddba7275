/*
 * SimpleRepeatArea subtype that carries a GameplayButtons value to identify it.
 */
using Common.GameUI;
using UnityEngine;

namespace Menu
{
    public class GameplayRepeatArea : SimpleRepeatArea
    {
        public GameplayButtons buttonType;
    }
}
