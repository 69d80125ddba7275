/*
 * A seed button in the seed lists (FarmingModule, SowingPopupStateConnector): the crop's icon,
 * name and price; ChangeColor tints its background to mark the choice.
 */
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

public class SeedToPlantItem : MonoBehaviour
{
    public Button button;
    public Image background;
    public Image icon;
    public Text seedName;
    public Text costText;

    [HideInInspector]
    public FarmingSeed seed;

    public void Init(FarmingSeed seed)
    {
        this.seed = seed;
        if (icon != null)
        {
            icon.sprite = seed.item.GetImageRep();
            icon.preserveAspect = true;
        }
        if (seedName != null)
        {
            seedName.text = seed.item.GetName();
        }
        if (costText != null)
        {
            costText.text = string.Empty + seed.GetSeedCost();
        }
    }

    public void ChangeColor(Color color)
    {
        Image target = background != null ? background : button.GetComponent<Image>();
        if (target != null)
        {
            target.color = color;
        }
    }
}
