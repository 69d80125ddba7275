/*
 * References to the icon and button that BuildingFuelBar shows or hides and attaches its refill
 * action to.
 */
using Equipment;
using UnityEngine;
using UnityEngine.UI;

public class BuildingRefillButton : MonoBehaviour
{
    public Image itemIcon;
    public Button button;
}
