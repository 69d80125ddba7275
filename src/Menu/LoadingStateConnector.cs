/*
 * Sets the loading screen background from Resources, choosing an iOS variant on builds other than
 * Android.
 */
using Common.Managers.States;
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class LoadingStateConnector : UIConnector
    {
        public Image backgroundImage;

        public void Init()
        {
            Sprite loadingImage;
            if (SymbolsHelper.isAndroid)
            {
                loadingImage = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen");
            }
            else
            {
                loadingImage = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen_iOS");
                // If the iOS sprite is missing, falls back to the shared title image that Android
                // loads directly.
                loadingImage = loadingImage != null ? loadingImage : Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen");
            }
            backgroundImage.sprite = loadingImage;
        }
    }
}
