/*
 * Base class for on-screen gameplay modules. Init keeps the gameplay state, and subclasses
 * override the activation, refresh, button and model-position hooks. When snapToModel is set,
 * OnSetActive and every LateUpdate pin transformToSnapToModel over the world point from
 * GetModelPosition.
 */
using Common;
using Common.Managers;
using UnityEngine;

namespace Menu
{
	public class GameplayModule : MonoBehaviour
	{
		public GameplayModules moduleType;

		public RectTransform transformToSnapToModel;

		public bool snapToModel;

		protected GameplayState gameplay;

		public virtual void Init(GameplayState gameplay)
		{
			this.gameplay = gameplay;
		}

		public virtual void OnSetActive(ModuleStartData data)
		{
			SnapToModel();
		}

		public virtual void RefreshModule(ModuleStartData data)
		{
		}

		public virtual void EnableButtons(bool enabled)
		{
		}

		public virtual void OnDeactivate()
		{
		}

		public void UpdateGameplayButtons()
		{
			// Updates only when the state on top of the state machine is a GameplayState.
			GameplayState gameplayState = Manager.Get<StateMachineManager>().currentState as GameplayState;
			if (gameplayState != null)
			{
				gameplayState.TryToUpdateFromPlayer();
			}
		}

		public virtual Vector3 GetModelPosition()
		{
			return Vector3.zero;
		}

		public virtual void LateUpdate()
		{
			SnapToModel();
		}

		public void SnapToModel()
		{
			if (snapToModel)
			{
				SetButtonPosition(GetModelPosition(), transformToSnapToModel);
			}
		}

		private void SetButtonPosition(Vector3 pos, RectTransform rectTrans)
		{
			Vector2 vector = CameraCache.mainCamera.WorldToViewportPoint(pos);
			// Both anchors collapse to the viewport point, which runs 0–1 across the screen, and
			// the offset is zeroed, so the element sits on the world point; e.g. (0.5, 0.5) is the
			// screen centre.
			rectTrans.anchorMax = (rectTrans.anchorMin = vector);
			rectTrans.anchoredPosition = Vector2.zero;
		}
	}
}
