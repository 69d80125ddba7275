/*
 * Shows a header, a message, an optional icon and a watch-video button. A click asks the ads layer
 * for a rewarded video and runs onAdWatched only when the ads layer reports success. Empty texts
 * are replaced by fallbacks, and the button's fallback comes from the translation table.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class GetForAdPopupStateConnector : Common.Managers.States.UI.UIConnector
    {
        public Text headerText;
        public GameObject headerObject;
        public Text messageText;
        public Button watchAdButton;
        public Text watchAdButtonText;
        public Image objectIcon;

        /// <summary>
        /// Guards the click handler; WaitToShowAd sets it to true four seconds of unscaled time
        /// after each click.
        /// </summary>
        private bool canClick = true;

        public void Init(GetForAdPopupState.GetForAdPopupStartParameter startParam)
        {
            // The header block is shown only for a non-empty header string.
            headerObject.SetActive(startParam.headerString.IsNOTNullOrEmpty());
            headerText.text = startParam.headerString;

            if(startParam.mainString.IsNullOrEmpty())
                startParam.mainString = "ERROR #2137";

            messageText.text = startParam.mainString;

            if(startParam.watchAdString.IsNullOrEmpty())
                startParam.watchAdString = Common.Managers.Manager.Get<Common.Managers.TranslationsManager>().GetText("menu.watch", "Watch video").ToUpper();

            watchAdButtonText.text = startParam.watchAdString;

            objectIcon.sprite = startParam.iconSprite;
            // A null sprite hides the icon object rather than showing an empty image.
            objectIcon.gameObject.SetActive(startParam.iconSprite != null);

            watchAdButton.onClick.AddListener(delegate
            {
                if (!canClick)
                    return;

                canClick = false;
                StartCoroutine(WaitToShowAd());
                AdsHandler.TryToShowRewardedVideo((success) =>
                {
                    if (success)
                    {
                        startParam.onAdWatched();
                    }
                });

            });
        }

        IEnumerator WaitToShowAd()
        {
            // Waits in real time because menu states set Time.timeScale to 0, and a scaled wait
            // would never finish there.
            yield return new WaitForSecondsRealtime(4.0f);
            canClick = true;
        }
    }
}
