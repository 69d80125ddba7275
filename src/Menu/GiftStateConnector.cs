/*
 * Wires the claim button to run the caller's action and then pop this state, and writes the given
 * text into the currency label.
 */
using Common.Managers;
using Common.Managers.States.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class GiftStateConnector : UIConnector
    {
        public Button claimButton;
        public Text currency;

		public virtual void Init(Action onClaim, String textOnButton)
        {
            claimButton.onClick.AddListener(() =>
            {
                onClaim();
            });
            // Listeners run in the order they were added, so the claim action runs before the
            // state is popped.
            claimButton.onClick.AddListener(() =>
            {
                Manager.Get<Common.Managers.StateMachineManager>().PopState();
            });
            currency.text = textOnButton;
        }
    }
}
