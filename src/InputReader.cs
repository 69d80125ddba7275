/*
 * Gathers the player's movement input, from on-screen controls found through a
 * GameplayStateConnector or from keyboard axes in the editor. Update keeps searching for the
 * connector's controls until a usable analog input exists. GetInput packs the current state into a
 * MovementInput.
 */
using Common.Gameplay;
using Common.GameUI;
using Menu;
using PlayerMovement;
using UnityEngine;

public class InputReader : MonoBehaviour
{
    public UniversalAnalogInput analogInput;
    public SimpleRepeatArea jumpButton;

    public SimpleRepeatArea upButton;
    public SimpleRepeatArea downButton;

    public CameraInput lookControler;

    public SimpleRepeatButton rotateButton;

    bool isActive = true;

    /// <summary>
    /// This flag gates only GetInput; the search for controls keeps running.
    /// </summary>
    public void SetActive(bool enabled)
    {
        isActive = enabled;
    }

    // Update is called once per frame
    void Update()
    {
        // Retries every frame while there is no usable analog stick.
        if (analogInput == null || analogInput.IsAnalogNull())
        {
            TryToFindControlls();
        }
    }

    public void TryToSetRotationButton()
    {
        var connector = FindObjectOfType<GameplayStateConnector>();
        if (connector != null && lookControler != null)
        {
            rotateButton = connector.rotateCameraButton;
            lookControler.SetRotateButton(rotateButton);
        }
    }

    void TryToFindControlls()
    {
        var connector = FindObjectOfType<GameplayStateConnector>();
        if (connector != null)
        {
            rotateButton = connector.rotateCameraButton;
            analogInput = connector.analogInput;
            jumpButton = connector.jumpButton;
            // The fly buttons are looked up by button type and must carry a SimpleRepeatArea.
            upButton = connector.buttonObjects[GameplayButtons.FlyUp].GetComponent<SimpleRepeatArea>();
            downButton = connector.buttonObjects[GameplayButtons.FlyDown].GetComponent<SimpleRepeatArea>();
            // Requires a CameraInput on this object, which receives the rotate button.
            lookControler = GetComponent<CameraInput>();
            lookControler.SetRotateButton(rotateButton);
        }
    }

    public MovementInput GetInput()
    {
        // Null means no movement this frame: controls are not found yet, input is disabled, or the
        // game is paused with timeScale 0.
        if (analogInput == null || !isActive || Time.timeScale == 0)
            return null;

        if (Application.isEditor)
            return new MovementInput(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), Input.GetButton("Jump"), Input.GetButton("Jump") || upButton.pressed, Input.GetButton("Crouch") || downButton.pressed);

        Vector2 position = this.analogInput.CalculatePosition();
        return new MovementInput(position.x, position.y, this.jumpButton.pressed, upButton.pressed, downButton.pressed);
    }
}
