/*
 * Lays out world levels as a carousel on a circle around the origin and orbits this object's
 * transform around it. Level i sits at angle i × angleBetween on radius, and the transform stands
 * on radiusCamera at the same angle, raised by cameraY and looking inward. Only the current level
 * and its neighbours are kept active; their objects are created on first need and cached in
 * createdObjects. angleDiff holds a dragged offset from the current level's angle, which GoToNear
 * animates away when moving to another level.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

public class LevelThingsContainer : MonoBehaviour
{
	public float radius = 20f;
	public float radiusCamera = 30f;
	public float angleBetween = (float)Math.PI / 6f;
	public float buttonTransisionSpeed = 0.75f;
	public float cameraY = 4f;
	public Camera levelCamera;
	public float fovMax = 90f;
	public float fovMin = 55f;
	private float angleDiff;
	public float angle = 45f;
	public float tint = 10f;

	public int currentIndex;
	public GameObject blocked;

	private GameObject levelTransitionAnimation;
	private List<int> activeLevels;
	private Dictionary<int, LevelRepresentation> createdObjects = new Dictionary<int, LevelRepresentation>();
	private GameObject ui;

	public void Dispose()
	{
		// Iterates a copy because entries are removed inside the loop; the position callback is
		// unsubscribed before the objects are destroyed.
		foreach (KeyValuePair<int, LevelRepresentation> createdObject in new List<KeyValuePair<int, LevelRepresentation>>(createdObjects))
		{
			createdObject.Value.onSetBlockedPosition -= SetRepresentationPosition;
			Destroy(createdObject.Value.uiRepresentation.gameObject);
			Destroy(createdObject.Value.gameObject);
			createdObjects.Remove(createdObject.Key);
		}
	}

	public void Init(GameObject ui)
	{
		this.ui = ui;
		ActivateCurrentLvl();
		OnTransitionFinish();
		SetCameraOnCurrent();
		RotateLevels();
		SetCameraFov();
		UpdateFade();
	}

	public void DestroyRepresentations()
	{
		foreach (KeyValuePair<int, LevelRepresentation> createdObject in createdObjects)
		{
			Destroy(createdObject.Value.uiRepresentation.gameObject);
			Destroy(createdObject.Value.gameObject);
		}
		createdObjects.Clear();
	}

	private void SetCameraFov()
	{
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		// An aspect of 1.0 gives fovMax and about 2.056 gives fovMin, clamped beyond those. A 16:9
		// screen (1.778) gives t ≈ 0.737 and a FOV of about 64.2 with the defaults.
		float lerpNum = Mathf.InverseLerp(1.0f, 2.05555556f, aspectRatio);
		levelCamera.fieldOfView = Mathf.Lerp(fovMax, fovMin, lerpNum); 
	}
	public void RotateLevels()
	{
		foreach (KeyValuePair<int, LevelRepresentation> createdObject in createdObjects)
		{
			if (createdObject.Value.gameObject.IsActive())
			{
				UpdateLevelLookAt(createdObject.Value.gameObject);
			}
		}
	}
	
	public void TryToActivate()
	{
		// Requires the current level to already exist in createdObjects.
		createdObjects[currentIndex].ShowBlocked(!Manager.Get<WorldManager>().worlds[currentIndex].isUnlocked);
	}
	
	private void ActivateCurrentLvl()
	{
		activeLevels = GetActiveLevels();

		activeLevels.ForEach(
			(int index) =>
			{
                ActivateOrCreateLevel(Manager.Get<WorldManager>().worlds[index], index);
			}
		);
	}

	private List<int> GetActiveLevels()
	{
		List<int> activeLevels = new List<int>();
		// Neighbours are clipped at the ends: with currentIndex 0 and five worlds the list is [1,
		// 0].
		if (currentIndex > 0)
		{
			activeLevels.Add(currentIndex - 1);
		}

		if (currentIndex < Manager.Get<WorldManager>().worldCount - 1)
		{
			activeLevels.Add(currentIndex + 1);
		}

		activeLevels.Add(currentIndex);

		return activeLevels;
	}

	private void ActivateOrCreateLevel(WorldManager.World levelData, int index)
	{
		if (createdObjects.ContainsKey(index))
		{
			createdObjects[index].gameObject.SetActive(true);
			createdObjects[index].ShowBlocked(!Manager.Get<WorldManager>().worlds[index].isUnlocked);
            createdObjects[index].gameObject.transform.position = GetLevelOnCircle(index);
            UpdateLevelLookAt(createdObjects[index].gameObject);
		}
		else
		{
			CreateLevel(levelData, index);
		}
	}

    private void UpdateLevelLookAt(GameObject lvl)
    {
        // Looking at a point behind the level along the camera's forward makes the level face the
        // camera. It is then turned by angle degrees around up, and its x and z Euler angles are
        // forced to tint.
        lvl.transform.LookAt(lvl.transform.position - levelCamera.transform.forward);
        lvl.transform.Rotate(Vector3.up, angle);
        lvl.transform.localEulerAngles = new Vector3(tint, lvl.transform.localEulerAngles.y, tint);
    }

    private void SetCameraOnCurrent()
    {
		transform.position = GetPositionOnCircle(radiusCamera, currentIndex * angleBetween).Add(0, cameraY, 0);
		transform.LookAt(GetPositionOnCircle(radius, currentIndex * angleBetween));
		// Keeps only the yaw so the transform stays level.
		transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
	}

	private void CreateLevel(WorldManager.World level, int index)
	{
		GameObject lvl = Instantiate(level.model);

		lvl.SetLayer(LayerMask.NameToLayer("World"));
		lvl.GetOrAddComponent<LevelRepresentation>();

		GameObject blocked = Instantiate(this.blocked);
		lvl.GetComponent<LevelRepresentation>().Init(levelCamera, ui, blocked, SetRepresentationPosition);
		if(level.isUnlocked)
			lvl.GetComponent<LevelRepresentation>().ShowBlocked(!Manager.Get<WorldManager>().worlds[index].isUnlocked);
		lvl.transform.position = GetLevelOnCircle(index);
		lvl.transform.LookAt(GetPositionOnCircle(radiusCamera, index * angleBetween));

		createdObjects[index] = lvl.GetComponent<LevelRepresentation>();
		UpdateLevelLookAt(createdObjects[index].gameObject);
	}

	public void SetRepresentationPosition(GameObject obj, Image representation)
	{
		Vector3 screenPosition = levelCamera.WorldToViewportPoint(obj.transform.position);
		// Viewport coordinates run from 0 to 1, so scaling by the camera's pixel size gives screen
		// pixels: (0.5, 0.25) on a 1080×1920 camera lands at (540, 480). Depth is dropped.
		representation.transform.position = new Vector3(screenPosition.x * levelCamera.pixelWidth, screenPosition.y * levelCamera.pixelHeight);
	}
	
	public void GoToNear(int distance)
	{
		// The animation starts before currentIndex changes, because it reads the old index for its
		// start angle.
		MoveCameraTo(currentIndex + distance);
		currentIndex += distance;

		for (int i = 0; i < Manager.Get<WorldManager>().worldCount; i++)
		{
			if(!createdObjects.ContainsKey(i))
				continue;
			createdObjects[i].gameObject.SetActive(false);
			// All created levels are hidden and their blocked overlays cleared; ActivateCurrentLvl
			// then shows the new window of levels.
			createdObjects[i].ShowBlocked(false);
		}

		ActivateCurrentLvl();
	}

	private Vector3 GetLevelOnCircle(int index)
	{
		return new Vector3(radius * Mathf.Cos(angleBetween * index), 0, radius * Mathf.Sin(angleBetween * index));
	}

	public float GetMovedAngle()
	{
		return angleDiff;
	}
	
	public float GetCurrentRealAngle()
	{
		return GetCurrentValidAngle() + angleDiff;
	}

	public void ChangeCameraAngle(float angle)
	{
		// Drag offsets accumulate relative to the current level's angle until
		// ChangeCameraAngleValid or GoToNear resets them.
		angleDiff += angle;
		SetCameraAngle(GetCurrentRealAngle());
	}

	public void SetCameraAngle(float angle)
	{
		transform.position = GetPositionOnCircle(radiusCamera, angle).Add(0, cameraY, 0);
		transform.LookAt(GetPositionOnCircle(radius, angle));
		RotateLevels();
	}
	
	public void ChangeCameraAngleValid()
	{
		angleDiff = 0;
		SetCameraAngle(GetCurrentValidAngle());
	}

	public float GetCurrentValidAngle()
	{
		return currentIndex * angleBetween;
	}

	private void MoveCameraTo(int index)
	{
		WorldManager.World lastLevel = Manager.Get<WorldManager>().worlds[currentIndex];
		WorldManager.World newLevel = Manager.Get<WorldManager>().worlds[index];

		float from = GetCurrentRealAngle();
		float to = index * angleBetween;

		// The offset is cleared so that after the move GetCurrentRealAngle equals the new index's
		// angle.
		angleDiff = 0;

		bool wasMiddleHit = false;


		levelTransitionAnimation = FloatAnimator.CreateNewAnimation(
			(float value) =>
			{
				// value runs from 0 to 1 as passed to CreateNewAnimation; each step re-places the
				// transform on the arc and turns the active levels.
				float currentAngle = Mathf.Lerp(from, to, value);
				SetCameraAngle(currentAngle);

				if (value >= 0.5f && wasMiddleHit == false)
				{
					wasMiddleHit = true;
				}
			},
			0f, 1f, buttonTransisionSpeed, OnTransitionFinish, true);
	}

	public bool IsDuringAnimation()
	{
		// Reports whether a transition animation reference is held.
		return levelTransitionAnimation != null;
	}

	private void OnTransitionFinish()
	{
	}

	public Vector3 GetPositionOnCircle(float radius, float angle)
	{
		return new Vector3(radius * Mathf.Cos(angle), 0, radius * Mathf.Sin(angle));
	}
	
	public void UpdateFade()
	{
		for (int i = 0; i < Manager.Get<WorldManager>().worldCount; i++)
		{
			if (!createdObjects.ContainsKey(i))
				continue;
			
			GameObject obj = createdObjects[i].gameObject;
			// GetComponentInChildren returns the object's own Transform, and enumerating it visits
			// only direct children, so only their renderers are dimmed. Each renderer.material
			// access gives that renderer its own material instance.
			foreach (Transform child in obj.GetComponentInChildren<Transform>(true))
			{
				MeshRenderer renderer = child.GetComponent<MeshRenderer>();
				if (renderer != null)
				{
					Material material = renderer.material;
					if (i == currentIndex)
					{
						material.SetFloat("_Brightness", 1f);
					}
					else
					{
						material.SetFloat("_Brightness", 0.05f);
					}
				}
			}
		}
	}
}
