/*
 * Scene references that ChangeWorldState drives: menu root, arrow buttons, swipe area, world-name
 * label and title holder.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Managers.States.UI;
using Common.GameUI;

public class ChangeWorldStateConnector : UIConnector
{
    //controls
    public GameObject menu;
    public Button left;
    public Button right;

    public SimpleRepeatButton swipeButton;

    public Text worldName;

    public InjectPrefab animatedTitle;
}
