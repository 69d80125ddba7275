/*
 * Spins this object every frame by speed in the chosen space.
 */
using UnityEngine;

// Rotates an object about its axes, in its own space or in world space.

public class RotateMe : MonoBehaviour {

    public Vector3 speed;
    public Space   space = Space.Self;
	
	void Update ()
    {
        // Only y is scaled by unscaled time; x and z are applied per frame.
        transform.Rotate(new Vector3(speed.x, speed.y * Time.unscaledDeltaTime, speed.z), space);
	}
}
