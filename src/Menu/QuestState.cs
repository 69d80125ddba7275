/*
 * Quest dialogue state that keeps the game running, hands its parameter to the connector, and
 * spawns the victory effect on request, destroying it when the state finishes or is frozen under
 * another state.
 */
using Common.Managers.States;
using UnityEngine;

namespace Menu
{
	public class QuestState : LowPolyState<QuestStateConnector>
	{
		public GameObject victoryEffectPrefab;

		private GameObject spawnedEffect;

		public override float GetTimescaleValue()
		{
			return 1f;
		}

		public override void StartState(StartParameter startParameter)
		{
			base.StartState(startParameter);
			// Must be a QuestStateStartParameter; a null cast result makes connector.Init throw.
			QuestStateStartParameter questStateStartParameter = startParameter as QuestStateStartParameter;
			connector.Init(questStateStartParameter);
			if (questStateStartParameter.useEffect)
			{
				spawnedEffect = Object.Instantiate(victoryEffectPrefab);
			}
		}

		public override void FinishState()
		{
			base.FinishState();
			DestroyUtil.DestroyIfNotNull(spawnedEffect);
		}

		public override void FreezeState()
		{
			base.FreezeState();
			DestroyUtil.DestroyIfNotNull(spawnedEffect);
		}
	}
}
