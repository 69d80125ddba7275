// How long a watched flight promo lets the player fly, in seconds.
using System;

namespace Common.Managers
{
    [Serializable]
    public class PromoSettingsModule
    {
        public float flyingTime = 600f;

        public float GetFlyingTime()
        {
            return flyingTime;
        }
    }
}
