/*
 * Shows a generic popup. StartState reads a GenericPopupStart and passes its main text, button
 * labels, callbacks and header settings to the connector, followed by a fixed true.
 * GenericPopupStart carries these values and offers two presets: a connection error with a single
 * Retry action, and a plain message with translated OK and Cancel labels.
 */
using System;
using Common.Extensions;
using Common.GameUI;
using Common.Managers;
using Common.Managers.States;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class GenericPopupState : LowPolyState<GenericPopupStateConnector>
    {
        public override void StartState(StartParameter parameter)
        {
            base.StartState(parameter);
            // The parameter must be a GenericPopupStart; any other type leaves start null, and
            // reading its fields then fails.
            GenericPopupStart start = parameter as GenericPopupStart;
            connector.Init(start.mainString, start.okString, start.cancelString, start.onOk, start.onCancel, start.shouldShowHeader, start.headerString, true);
        }

        public class GenericPopupStart : StartParameter
        {
            public string mainString;
            public string okString;
            public string cancelString;
            public Action onOk;
            public Action onCancel;
            public bool shouldShowHeader;
            public string headerString;
            /// <summary>
            /// OnlyTextAndActions uses this empty constructor and sets the fields one by one.
            /// </summary>
            public GenericPopupStart()
            {}
            public GenericPopupStart(string mainString, string okString, string cancelString, Action onOk, Action onCancel, bool shouldShowHeader, string headerString)
            {
                this.mainString = mainString;
                this.okString = okString;
                this.cancelString = cancelString;
                this.onOk = onOk;
                this.onCancel = onCancel;
                this.shouldShowHeader = shouldShowHeader;
                this.headerString = headerString;
            }

            public static GenericPopupStart ConnectionException(Action onRetry)
            {
                // Retry is the OK action, the cancel label is empty and onCancel is null, and the
                // header is shown. Each text comes from a translation key with an English
                // fallback.
                return new GenericPopupStart(Manager.Get<TranslationsManager>().GetConnectionErrorText(), Manager.Get<TranslationsManager>().GetText("error.retry", "Retry"), string.Empty, onRetry, null, true, Manager.Get<TranslationsManager>().GetText("error.connection.header", "CONNECTION ERROR"));
            }

            /// <summary>
            /// No header is shown, and onCancel defaults to null when it is omitted.
            /// </summary>
            public static GenericPopupStart OnlyTextAndActions(string mainString, Action onOk, Action onCancel = null)
            {
                GenericPopupStart retVal = new GenericPopupStart();
                retVal.mainString = mainString;
                retVal.okString = Manager.Get<TranslationsManager>().GetText("generic.ok", "OK");
                retVal.cancelString = Manager.Get<TranslationsManager>().GetText("generic.cancel", "Cancel");
                retVal.onOk =onOk;
                retVal.onCancel = onCancel;
                retVal.shouldShowHeader = false;
                retVal.headerString = string.Empty;
                return retVal;
            }
        }
    }
}
