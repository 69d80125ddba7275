// The day and night cycle: seconds a whole cycle lasts, and how much faster the night half runs.
using System;

namespace Common.Managers
{
    [Serializable]
    public class DaySettingsModule
    {
        public float cycleLength = 600f;
        public float nightMultiplier = 2f;

        public float GetCycleLength()
        {
            return cycleLength;
        }

        public float GetNightMultiplier()
        {
            return nightMultiplier;
        }
    }
}
