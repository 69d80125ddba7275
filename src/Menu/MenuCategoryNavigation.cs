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
