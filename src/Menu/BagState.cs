/*
 * The bag: lists the player's items (icon, name, count) with one BagItem row each.
 */
using Common.Managers;
using Common.Managers.States;
using Equipment;

namespace Menu
{
    public class BagState : LowPolyState<BagStateConnector>
    {
        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            connector.Init(Manager.Get<ItemManager>().playerItems.GetItemEntries());
        }
    }
}
