/*
 * Management screen state. On start and on unfreeze it fills the connector with the built
 * placeables, and it refreshes the connector on every update. On opening it may also show an ad.
 */
using Common.Managers;
using Common.Managers.States;
using BrarimexCommon;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Scripting;
using UnityEngine.UI;

namespace Menu
{
    public class ManagedState : LowPolyState<ManagedStateConnector>
    {
        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            connector.Init(Manager.Get<PlaceableManager>().GetBuiltPlaceables());
            ShowAdOrRateUs("manage_open");
        }

        /// <summary>
        /// Does not call the base; it moves this view to the last sibling and enables the
        /// connector's event eater.
        /// </summary>
        public override void FreezeState()
        {
            transform.SetAsLastSibling();
            connector.EnableEventEater(true);
        }

        public override void UnfreezeState()
        {
            // Also skips the base, so the banner and FPS mode are not reapplied. It only rebuilds
            // the list and resets the time scale.
            transform.SetAsFirstSibling();
            connector.Init(Manager.Get<PlaceableManager>().GetBuiltPlaceables());
            connector.EnableEventEater(false);
            Time.timeScale = GetTimescaleValue();
        }

        public override void UpdateState()
        {
            base.UpdateState();
            connector.Refresh();
        }
    }

}
