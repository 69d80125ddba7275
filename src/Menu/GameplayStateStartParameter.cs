/*
 * Start parameter for the gameplay state, carrying one flag, showWait, which defaults to true.
 */
using Common;
using Common.Managers.States;
using Menu.Market;
using Network;
using UnityEngine;

namespace Menu
{
    public class GameplayStateStartParameter : StartParameter
    {
        public bool showWait = true;
    }
}
