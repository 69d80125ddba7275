/*
 * Camera buttons that switch the player's camera inside a coroutine, so the GameplayState refresh
 * runs two frame-ends after the switch rather than in the same frame.
 */
using System.Collections;
using Menu;

public class CameraButtons
{
	private GameplayState state;

	private CameraType cameraToReturn;

	public CameraButtons(GameplayState state)
	{
		this.state = state;
	}

	public void OnChangeCameraFirst()
	{
		CameraChange(CameraType.FirstPerson);
		cameraToReturn = CameraType.FirstPerson;
	}

	public void OnChangeCameraThird()
	{
		CameraChange(CameraType.ThirdPerson);
		cameraToReturn = CameraType.ThirdPerson;
	}

	public void OnChangeIsometric()
	{
	}

	private void CameraChange(CameraType cameraType)
	{
		// Runs on CorutineProvider because this class is a plain object, not a MonoBehaviour, and
		// cannot start coroutines itself.
		CorutineProvider.instance.StartCoroutine(ChangeCamera(cameraType));
	}

	private IEnumerator ChangeCamera(CameraType cameraType)
	{
		WorldSupervisor.instance.GetPlayerScript().ChangeCameraType(cameraType, null);
		yield return new UnityEngine.WaitForEndOfFrame();
		yield return new UnityEngine.WaitForEndOfFrame();
		state.TryToUpdateFromPlayer();
	}
}
