/*
 * Rating prompt state: on start it binds the connector's apply callback, which receives the chosen
 * star number, and its return callback, which pops the prompt off the state stack.
 */
using Common.Managers;
using Common.Managers.States;
using UnityEngine;

namespace Menu
{
	public class RateUsState : LowPolyState<RateUsStateConnector>
	{
		public override void StartState(StartParameter startParameter)
		{
			base.StartState(startParameter);
			connector.onApplyButtonClicked = OnApply;
			connector.onReturnButtonClicked = OnReturn;
		}

		private void OnApply(int starNo)
		{
			StateMachineManager stateMachineManager = Manager.Get<StateMachineManager>();
			FeedbackState.FeedbackStateStartParameter startParameter = new FeedbackState.FeedbackStateStartParameter
			{
				onReturn = delegate
				{
					Manager.Get<StateMachineManager>().PopState();
				},
				noEmailMode = true
			};
			stateMachineManager.PushState<FeedbackState>(startParameter);
		}

		private void OnReturn()
		{
			Manager.Get<StateMachineManager>().PopState();
		}
	}
}
