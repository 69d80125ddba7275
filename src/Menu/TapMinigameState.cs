/*
 * Runs a tap mini-game screen. StartState takes the TapMinigame from its start parameter, binds
 * the connector's return button to OnCancel and its tap button to the game's OnTap, then
 * initialises and starts the game. UpdateChances, UpdateScore and SetUIElementsActive forward
 * display changes to the connector, and cancelling ends the game and switches to GameplayState.
 */
using Common.Managers;
using Common.Managers.States;
using UnityEngine;

namespace Menu
{
    public class TapMinigameState : LowPolyState<TapMinigameStateConnector>
    {
        public class TapMinigameStateStartParameter : StartParameter
        {
            public TapMinigame minigame = null;

            public TapMinigameStateStartParameter(TapMinigame minigame)
            {
                this.minigame = minigame;
            }

            public TapMinigameStateStartParameter()
            {
                minigame = this.minigame;
            }
        }

        private TapMinigame minigame = null;

        public TapMinigameState() : base()
        {
        }

        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);

            TapMinigameStateStartParameter parameters = startParameter as TapMinigameStateStartParameter;

            // Without a game, the state stays open with its buttons unbound, since connector.Init
            // is skipped.
            if (parameters == null || parameters.minigame == null)
            {
                Debug.LogError("no minigame found");
                return;
            }

            minigame = parameters.minigame;
            connector.Init(OnCancel, minigame.OnTap);
            minigame.InitMinigame(new TapMinigameInit());

            minigame.StartGame();
        }

        public void UpdateChances(int chancesLeft)
        {
            connector.ShowChancesLeft(chancesLeft);
        }

        public void UpdateScore(int scoreValue)
        {
            connector.UpdateScore(scoreValue);
        }

        public void OnCancel()
        {
            // The game is ended before the state changes, so it stops before gameplay resumes.
            minigame.EndGame();

            // UI clean up
            StateMachineManager stateMachine = Manager.Get<StateMachineManager>();
            GameplayStateStartParameter parameter = new GameplayStateStartParameter();
            parameter.showWait = false;
            stateMachine.SetState<GameplayState>(parameter);
        }

        /// <summary>
        /// Returns 1 so that this state asks for the normal time scale.
        /// </summary>
        public override float GetTimescaleValue()
        {
            return 1.0f;
        }

        public void SetUIElementsActive(bool chancesIndicator = true, bool scoreText = true)
        {
            connector.SetUIElementsActive(chancesIndicator, scoreText);
        }
    }
}
