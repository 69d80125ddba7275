/*
 * Sets up a buy button with an icon, a label and an optional count. It dims the button to half
 * alpha when it is disabled and attaches a click callback, and Init is its only entry point.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Common.Managers;

[RequireComponent(typeof(Button))]
public class ButtonBuyItem : MonoBehaviour 
{
    #region PublicFields

    public Image icon;

    public Text mainText;

    public Text resourcesText;

    #endregion

    #region PublicMethods

    public void Init(Sprite image, string textValue, int resourcesCount, Color enabledColor, bool enabled, Action action)
    {
        if (icon != null)
        {
            this.icon.sprite = image;

            // The icon tint is reset to white only when a SoftCurrencyManager is registered and
            // its catalogItemsSold flag is set; otherwise the icon keeps its existing tint.
            if(Manager.Contains<SoftCurrencyManager>() && Manager.Get<SoftCurrencyManager>().catalogItemsSold)
            {
                icon.color = Color.white;
            }
        }

        this.mainText.text = textValue;

        // A count of zero leaves resourcesText as it was instead of writing "0".
        if (resourcesCount != 0)
        {
            this.resourcesText.text = resourcesCount.ToString();
        }

        if (enabled == false)
        {
            AlphaOverride.ChangeAlphaOfThisAndChildren(gameObject, 0.5f);
        }
        else
        {
            AlphaOverride.ChangeAlphaOfThisAndChildren(gameObject, 1f);
        }

        GetComponent<Button>().onClick.AddListener(delegate()
        {
            // A null action is tolerated, so the click then does nothing.
            if (action != null)
            {
                action();
            }
        });
    }

    #endregion
}
