/*
 * Applies a shake to the child camera's local rotation every frame through a rotation-effects
 * controller. Init must run first, because it finds the camera and creates the controller.
 */
using UnityEngine;

using Common.Behaviours.RotationEffects;

public class CameraShaker : MonoBehaviour
{
    public Camera mainCamera;
    public ShakeRotationModifier shakeModifier = new ShakeRotationModifier();
    private RotationEffectsController rotationsController;


    public void Init()
    {
        mainCamera = GetComponentInChildren<Camera>();
        rotationsController = new RotationEffectsController(false);

        // The shake sits in slot 0, and callers start it through shakeModifier.StartShake.
        rotationsController.AddModifier(0, shakeModifier);


    }
    void Update()
    {
        if (mainCamera != null)
            mainCamera.transform.localRotation = rotationsController.CalculateCurrentRotation();
    }
}
