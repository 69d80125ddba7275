/*
 * Sets the teleport screen background from Resources: Android uses the shared title image, while
 * other platforms prefer the iOS image and fall back to the shared one when it is missing.
 */
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
	public class TeleporationStateConnector : UIConnector
	{
		public Image backgroundImage;

		public void Init()
		{
			Sprite sprite;
			if (SymbolsHelper.isAndroid)
			{
				sprite = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen");
			}
			else
			{
				sprite = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen_iOS");
				if (sprite == null)
				{
					sprite = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen");
				}
			}
			backgroundImage.sprite = sprite;
		}
	}
}
