/*
 * A category tab that maps its CategoryState value to a menu state. OnClick switches the
 * StateMachineManager to that state. GetStateType returns the same state type, so the panel can
 * find the tab for the current state and grey it out through SetPressed. Init hides the GUIDE and
 * WORLDS tabs but still wires their click handler.
 */
using Common.Managers;
using Common.Managers.States;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CategoryButton : MonoBehaviour
{
    public Color inactiveColor;
    public Color inactiveColorInterior;
    public Image[] interior;
    public Text[] interiorTexts;
    public CategoryState stateToOpen;
    public State stateOpened;

    public void Init()
    {
        // These two categories are deactivated here, though their buttons still get the listener
        // below.
        if (stateToOpen == CategoryState.GUIDE || stateToOpen == CategoryState.WORLDS)
        {
            gameObject.SetActive(false);
        }
        var button = GetComponentInChildren<Button>();
        button.onClick.AddListener(OnClick);
        button.interactable = true;
    }

    public void SetPressed()
    {
        GetComponentInChildren<Button>().interactable = false;
        GetComponent<Image>().color = inactiveColor;
        // Shrinks the tab by 10% per call, so 60 becomes 54; a second call would compound to 48.6.
        GetComponent<LayoutElement>().preferredHeight *= 0.9f;
        foreach (var i in interior)
        {
            i.color = inactiveColorInterior;
        }
        foreach (var i in interiorTexts)
        {
            i.color = inactiveColorInterior;
        }
    }

    public void OnClick()
    {
        switch (stateToOpen)
        {
            case CategoryState.BUILD:
                Manager.Get<StateMachineManager>().SetState<Menu.BuildingState>();
                break;
            case CategoryState.GUIDE:
                Manager.Get<StateMachineManager>().SetState<GuideState>();
                break;
            case CategoryState.MANAGE:
                Manager.Get<StateMachineManager>().SetState<Menu.GeneratingStructureManageState>();
                break;
            case CategoryState.MARKET:
                Manager.Get<StateMachineManager>().SetState<Menu.MarketplaceState>();
                break;
            case CategoryState.WORLDS:
                // Only WORLDS passes a parameter, asking the world-change state to show its menu.
                Manager.Get<StateMachineManager>().SetState<ChangeWorldState>(new ChangeWorldState.ChangeWorldStateParameter() { showMenu = true });
                break;
        }
    }

    /// <summary>
    /// Must stay in step with OnClick's switch, or the panel will press a tab other than the one
    /// that opens the current state.
    /// </summary>
    public Type GetStateType()
    {
        switch (stateToOpen)
        {
            case CategoryState.BUILD:
                return typeof(Menu.BuildingState);
            case CategoryState.GUIDE:
                return typeof(GuideState);
            case CategoryState.MANAGE:
                return typeof(Menu.GeneratingStructureManageState);
            case CategoryState.MARKET:
                return typeof(Menu.MarketplaceState);
            case CategoryState.WORLDS:
                return typeof(ChangeWorldState);
        }
        // Any other category value gives null, which never equals a non-null current state.
        return null;
    }
}
