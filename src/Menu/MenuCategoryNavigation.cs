// Shared by the menu screens that carry the category tabs (build, market, manage, catalog): the
// tab that opens a given screen, and the way back to the game. A tab switch replaces the whole
// state stack, so going back pops to the gameplay state when it is still below, else starts it.
using Common.Managers;
using UnityEngine;

namespace Menu
{
    public static class MenuCategoryNavigation
    {
        public static GameObject GetCategoryButton(CategoryPanelScript panel, CategoryState category)
        {
            if (panel == null)
            {
                return null;
            }
            foreach (CategoryButton button in panel.buttons)
            {
                if (button.stateToOpen == category)
                {
                    return button.gameObject;
                }
            }
            return null;
        }

        // Starts a tab screen: its close button goes back to the game and its panel presses the tab of its state.
        public static CategoryPanelScript StartTabScreen(Component connector, UnityEngine.UI.Button closeButton, System.Type state)
        {
            closeButton.onClick.AddListener(BackToGameplay);
            CategoryPanelScript panel = connector.GetComponentInChildren<CategoryPanelScript>();
            if (panel != null)
            {
                panel.Init(state);
            }
            return panel;
        }

        public static void BackToGameplay()
        {
            StateMachineManager stateMachine = Manager.Get<StateMachineManager>();
            stateMachine.PopStatesUntil<GameplayState>();
            if (stateMachine.currentState == null)
            {
                stateMachine.SetState<GameplayState>(new GameplayStateStartParameter() { showWait = false });
            }
        }
    }
}
