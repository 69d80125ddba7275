/*
 * Buttons that switch the player between walking and flying, each followed by a refresh of the
 * shared GameplayState from the player; the plain fly button instead opens the promo popup, which
 * grants flight only after a rewarded ad.
 */
using Common.Managers;
using Menu;
using UnityEngine;

public class MovementButtons
{
	private GameplayState state;

	public MovementButtons(GameplayState state)
	{
		this.state = state;
	}

	public void OnDebugFly()
	{
		// Sets the flight timer that the promo popup counts down, using a fixed length rather than
		// the configured flying time.
		Manager.Get<TimerManager>().SetTimer(PlayerController.FLIGHT_TIMER, 300f, false, false);
		WorldSupervisor.instance.GetPlayerScript().ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.Flying, true, null));
		state.TryToUpdateFromPlayer();
	}

	public void OnFly()
	{
		Manager.Get<StateMachineManager>().PushState<PromoPopupState>(null);
	}

	public void OnWalk()
	{
		WorldSupervisor.instance.GetPlayerScript().ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.Walking, true, null));
		state.TryToUpdateFromPlayer();
	}

	public void OnAnalogTouch(RectTransform area, RectTransform toMove, Vector2 point)
	{
		Debug.LogError(point);
		Vector3 worldPoint;
		RectTransformUtility.ScreenPointToWorldPointInRectangle(area, point, null, out worldPoint);
		toMove.position = worldPoint;
	}
}
