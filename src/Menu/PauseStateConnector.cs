/*
 * UI connector for the pause screen, adding no behaviour of its own.
 */
using Common.Managers.States;
using Common.Managers.States.UI;

namespace Menu
{
	public class PauseStateConnector : UIConnector
	{
		private void Awake()
		{
		}
	}
}
