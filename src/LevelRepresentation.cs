using JetBrains.Annotations;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class represents the object in world that will be represented by a given UI element.
/// </summary>
public class LevelRepresentation : MonoBehaviour
{
    private const string WORLD_LAYER_NAME = "World";

    public Image uiRepresentation;
    private Camera lookAtCamera;

    /// <summary>
    /// Action used to place the UI positioned in world space. Used to place blocked by wall indicator.
    /// 
    /// The second representation is the new element allocated in place of the UI representation.
    /// </summary>
    public Action<GameObject, Image> onSetBlockedPosition;

    public void Init(Camera camera, GameObject ui, GameObject uiRepresentation, Action<GameObject, Image> onSetBlockedPosition)
    {
        lookAtCamera = camera;
        this.uiRepresentation = uiRepresentation.GetComponentInChildren<Image>();
        this.onSetBlockedPosition += onSetBlockedPosition;

        uiRepresentation.transform.SetParent(ui.transform);
    }

    private void Update()
    {
        onSetBlockedPosition(gameObject, uiRepresentation);
    }

    public void ShowBlocked(bool show)
    {
        uiRepresentation.gameObject.SetActive(show);
    }
}
