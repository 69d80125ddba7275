/*
 * Opens the reward-video pop-up: after the base start-up it casts the start parameter and hands it
 * to the connector's Init, which reads every field of the parameter.
 */
using Common.Managers;
using Common.Managers.States;
using System;
using UnityEngine;

namespace Menu
{
    public class GetForAdPopupState : LowPolyState<GetForAdPopupStateConnector>
    {
        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            // Callers must pass a GetForAdPopupStartParameter, because the as-cast gives null for
            // any other type.
            GetForAdPopupStartParameter getForAdPopupStartParameter = startParameter as GetForAdPopupStartParameter;
            connector.Init(getForAdPopupStartParameter);
        }

        public class GetForAdPopupStartParameter : StartParameter
        {
            public string mainString;
            public string headerString;
            public string watchAdString;
            public Sprite iconSprite;
            public Action onAdWatched;
        }
    }
}
