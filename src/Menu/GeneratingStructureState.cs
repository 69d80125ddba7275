/*
 * The screen of one resource-generating building, opened from its GeneratingStructureModule:
 * collect, refill, generate now, upgrade. The tutorials find its buttons through the getters.
 */
using Common.Managers.States;
using UnityEngine;

namespace Menu
{
    /// <summary>
    /// StartState reads this with an as-cast and uses its placeable, so this state must be started
    /// with this parameter type.
    /// </summary>
    public class GeneratingStructureStateStartParameter : StartParameter
    {
        public ResourceGeneratingPlaceable generatingPlaceable;
    }

    public class GeneratingStructureState : LowPolyState<GeneratingStructureStateConnector>
    {
        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            GeneratingStructureStateStartParameter parameter = startParameter as GeneratingStructureStateStartParameter;
            connector.Init(parameter.generatingPlaceable);
        }

        public override void UpdateState()
        {
            base.UpdateState();
            // Refreshing on every update keeps the counters, timers and buttons in step with the
            // building.
            connector.Refresh();
        }

        /// <summary>
        /// The getters hand tutorials the buttons' GameObjects. GetFirstRefillButton gives null
        /// when the building needs no fuel item.
        /// </summary>
        public GameObject GetFirstRefillButton()
        {
            return connector.GetFirstRefillButton();
        }

        public GameObject GetGenerateNowButton()
        {
            return connector.generateNowButton.gameObject;
        }

        public GameObject GetCollectButton()
        {
            return connector.collectButton.gameObject;
        }

        public GameObject GetCloseButton()
        {
            return connector.closeButton.gameObject;
        }
    }
}
