/*
 * Opens the gift claim screen. GiftStartParam carries the claim callback and the text to display,
 * and GiftState passes both to the connector's Init after the base start-up.
 */
using Common.Managers;
using Common.Managers.States;
using System;

namespace Menu
{
    public class GiftStartParam : StartParameter
    {
        public Action onClaim;
        public String onClaimButton;

        public GiftStartParam(Action onClaim, String onClaimButton)
        {
            this.onClaim = onClaim;
            this.onClaimButton = onClaimButton;
        }
    }

    public class GiftState : LowPolyState<GiftStateConnector>
    {
		
        public override void StartState(StartParameter parameter)
        {
            base.StartState(parameter);
            // Callers must pass a GiftStartParam, because any other type becomes null here.
            GiftStartParam param = parameter as GiftStartParam;
            connector.Init(param.onClaim, param.onClaimButton);
        }
    }
}
