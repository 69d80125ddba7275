/*
 * The "manage" tab of the building menu: every resource-generating building of this world, by
 * category, each with a GeneratingManagedItem row (collect, refill, upgrade, sow now).
 */
using Common.Managers.States;
using UnityEngine;

namespace Menu
{
    public class GeneratingStructureManageState : LowPolyState<GeneratingStructureManageStateConnector>
    {
        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            MenuCategoryNavigation.StartTabScreen(connector, connector.closeButton, typeof(GeneratingStructureManageState));
            connector.Init();
        }

        public override void UpdateState()
        {
            base.UpdateState();
            connector.Refresh();
        }
    }
}
