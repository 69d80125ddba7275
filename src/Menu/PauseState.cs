/*
 * Pause screen state that only forwards its start to the base state.
 */
using Common.Managers.States;

namespace Menu
{
	public class PauseState : LowPolyState<PauseStateConnector>
	{
		public override void StartState(StartParameter parameter)
		{
			base.StartState(parameter);
		}
	}
}
