/*
 * The "sow now" popup for a field (from the generators' list): picks a seed, pays it, and after a
 * rewarded video sows and waters the field.
 */
using Common.Managers.States;
using Menu;

public class SowingPopupState : LowPolyState<SowingPopupStateConnector>
{
    public class SowingPopupStartParameter : StartParameter
    {
        public GrowingResourceGenerator field;
    }

    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
        SowingPopupStartParameter parameter = startParameter as SowingPopupStartParameter;
        connector.Init(parameter.field);
    }
}
