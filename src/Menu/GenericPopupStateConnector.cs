/*
 * Fills a two-button pop-up with the texts and callbacks the caller passes. Each button shows only
 * when its callback is given, and a click just runs that callback. Init writes to every reference
 * field, so all of them must be assigned before it runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class GenericPopupStateConnector : Common.Managers.States.UI.UIConnector
    {
        public Text headerText;
        public GameObject headerObject;
        public Text mainText;
        public Button okButton;
        public Button cancelButton;
        public Text okButtonText;
        public Text cancelButtonText;

        void Awake()
        {
        }
        public void Init(string mainString, string okString, string cancelString, Action onOk, Action onCancel, bool shouldShowHeader, string headerString, bool showCancel = true)
        {
            headerObject.SetActive(shouldShowHeader);
            mainText.text = mainString;
            okButtonText.text = okString;
            cancelButtonText.text = cancelString;
            headerText.text = headerString;

            // Hides the button's whole parent container, not only the button, so a null onOk
            // leaves no empty slot in the layout.
            okButton.gameObject.transform.parent.gameObject.SetActive(onOk != null);

            cancelButton.gameObject.transform.parent.gameObject.SetActive(onCancel != null);

            if (onOk != null)
                okButton.onClick.AddListener(() =>
                {
                    onOk();
                });

            if (onCancel != null)
            {
                cancelButton.onClick.AddListener(() =>
            {
                onCancel();
            });
            }
        }
    }
}
