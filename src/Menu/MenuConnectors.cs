// Views of the menu states: each wires its buttons to the actions its state sets.
using System;
using Common.Managers.States;
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class RateUsStateConnector : UIConnector
    {
        public Action<int> onApplyButtonClicked;
        public Action onReturnButtonClicked;

        // One star button per child, in order.
        public Transform stars;
        public Button returnButton;

        private void Awake()
        {
            for (int i = 0; i < stars.childCount; i++)
            {
                int starNo = i + 1;
                stars.GetChild(i).GetComponent<Button>().onClick.AddListener(() => onApplyButtonClicked(starNo));
            }
            returnButton.onClick.AddListener(() => onReturnButtonClicked());
        }
    }

    public class WatchAdsStateConnector : UIConnector
    {
        public Action onWatchButtonClicked;
        public Action onReturnButtonClicked;

        public Text adsCounter;
        public Button watchButton;
        public Button returnButton;
        public GameObject waitingOverlayGameObject;

        private void Awake()
        {
            waitingOverlayGameObject.SetActive(false);
            watchButton.onClick.AddListener(() => onWatchButtonClicked());
            returnButton.onClick.AddListener(() => onReturnButtonClicked());
        }
    }

    public class FeedbackStateConnector : UIConnector
    {
        public Action onReturnButtonClicked;

        public Button returnButton;

        private void Awake()
        {
            returnButton.onClick.AddListener(() => onReturnButtonClicked());
        }
    }

    // The feedback screen; in noEmailMode, the only mode asked for, it has no e-mail field and its return button runs onReturn.
    public class FeedbackState : LowPolyState<FeedbackStateConnector>
    {
        public class FeedbackStateStartParameter : StartParameter
        {
            public Action onReturn;
            public bool noEmailMode;
        }

        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            connector.onReturnButtonClicked = ((FeedbackStateStartParameter)startParameter).onReturn;
        }
    }
}
