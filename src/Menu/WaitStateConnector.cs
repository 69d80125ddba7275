/*
 * Prepares the wait overlay's background: toggles it, then loads the platform's title screen
 * sprite into the background image.
 */
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class WaitStateConnector : UIConnector
    {
        public GameObject background;
        public Image backgroundImage;

        public void Init(bool enableBackground, Color backGroundColor)
        {
            background.SetActive(enableBackground);

            Sprite bg;

            // Android uses the default sprite; other platforms prefer the _iOS variant and fall
            // back to the default when it is missing.
            if (SymbolsHelper.isAndroid)
            {
                bg = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen");
            }
            else
            {
                bg = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen_iOS");
                bg = bg != null ? bg : Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen");
            }

            backgroundImage.sprite = bg;
        }
    }
}
