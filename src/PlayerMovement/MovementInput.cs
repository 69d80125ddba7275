/*
 * Carries one frame of movement input from InputReader to the movement controllers: two stick axes
 * plus jump, up and down flags. The constructor never sets crouch or run, so they stay false.
 */
using UnityEngine;

namespace PlayerMovement
{
    public class MovementInput : InputInfo
    {
        public float axisX;
        public float axisY;

        public bool jumpButton;
        public bool crouch;
        public bool run;

        public bool up;
        public bool down;

        public MovementInput(float axisX, float axisY, bool jumpButton, bool up, bool down)
        {
            this.axisX = axisX;
            this.axisY = axisY;

            this.jumpButton = jumpButton;

            this.up = up;
            this.down = down;
        }

        public bool moving
        {
            get
            {
                // True for any nonzero axis, however small.
                return Mathf.Abs(axisX) > 0 || Mathf.Abs(axisY) > 0;
            }
        }

        public Vector3 GetXYVec()
        {
            // Maps the stick onto the horizontal plane, with axisX as x and axisY as z.
            return new Vector3(axisX, 0, axisY);
        }
    }
}
