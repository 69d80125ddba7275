/*
 * Button subtype that carries a GameplayButtons value to identify it.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.GameUI;

namespace Menu
{
    public class GameplayButton : Button
    {
        public GameplayButtons buttonType;
    }
}
