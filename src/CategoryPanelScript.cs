/*
 * Initializes every category tab and presses the one whose state type equals the state currently
 * shown.
 */
using Common.Managers;
using Common.Managers.States;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CategoryPanelScript : MonoBehaviour
{
    public List<CategoryButton> buttons;

    public void Init(System.Type currentState)
    {
        if (buttons != null && buttons.Count > 0) {
            foreach (var button in buttons)
            {
                button.Init();
                var t = button.GetStateType();
                // Type equality is exact, so a subclass of a tab's state does not press that tab.
                if (currentState == t)
                {
                    button.SetPressed();
                }
            }
        }
    }
}
