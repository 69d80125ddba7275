/*
 * The alert on a generator's row: hidden while the building produces, shown with the default icon
 * when it is idle, or with the icon of the item it has run out of.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceGeneratingItemNotification : MonoBehaviour
{
    public Image icon;
    public Sprite defaultSprite;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        Show(defaultSprite);
    }

    public void Show(Sprite sprite)
    {
        gameObject.SetActive(true);
        if (icon != null)
        {
            icon.sprite = sprite;
            icon.preserveAspect = true;
        }
    }
}
