/*
 * Shows a building's fuel state: the icon of the item it uses, a 0 to 1 slider and overlays that
 * appear when fuel runs out. Init sets the item, the shared refill button and an optional refill
 * action, and fixes the slider range that SetProgress then relies on.
 */
using Equipment;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildingFuelBar : MonoBehaviour
{
    public GameObject[] noFuelOverlay;

    public Image ItemIcon;
    public Slider progressSlider;
    public BuildingRefillButton refillButton;

    public Item itemUsed;
    public Action refillButtonAction;

    public void Init(Item used, BuildingRefillButton refillButton, bool button = true, Action refillButtonAction = null)
    {
        itemUsed = used;
        this.refillButton = refillButton;
        // The item passed to Init must not be null, because its image is read here.
        ItemIcon.sprite = itemUsed.GetImageRep();

        refillButton.gameObject.SetActive(button);
        if (refillButtonAction != null)
        {
            this.refillButtonAction = refillButtonAction;
            // The listener reads the field when clicked, not when added. Each Init call that
            // passes an action adds one more listener.
            refillButton.button.onClick.AddListener(new UnityEngine.Events.UnityAction(()=> { this.refillButtonAction.Invoke(); }));
        }

        progressSlider.minValue = 0f;
        progressSlider.maxValue = 1f;
    }

    public void SetProgress(float progress)
    {
        progressSlider.value = progress;
        // Overlays show for zero or negative progress; 0.01 hides them.
        bool empty = progress <= 0;
        for (int j = 0; j < noFuelOverlay.Length; j++) noFuelOverlay[j].SetActive(empty);
    }
}
