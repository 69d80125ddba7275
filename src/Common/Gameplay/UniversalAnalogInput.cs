// Reads the on-screen stick: while its button is held, the holding finger (or the mouse) gives
// the stick position; otherwise the stick rests at zero.
using Common.GameUI;
using UnityEngine;

namespace Common.Gameplay
{
    public class UniversalAnalogInput
    {
        private AnalogController analog;
        private SimpleRepeatButton button;

        public UniversalAnalogInput(AnalogController analog, SimpleRepeatButton button)
        {
            this.analog = analog;
            this.button = button;
        }

        public bool IsAnalogNull()
        {
            return analog == null || button == null;
        }

        public Vector2 CalculatePosition()
        {
            if (IsAnalogNull())
            {
                return Vector2.zero;
            }
            if (button.pressed)
            {
                if (button.fingerId < 0)
                {
                    return analog.GetPosition(Input.mousePosition);
                }
                foreach (Touch touch in Input.touches)
                {
                    if (touch.fingerId == button.fingerId)
                    {
                        return analog.GetPosition(touch.position);
                    }
                }
            }
            return analog.ResetPosition();
        }
    }
}
