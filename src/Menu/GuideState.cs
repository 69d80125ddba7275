/*
 * The guide tab of the category panel: the tutorial pages, shown with the category tabs when the
 * view has them.
 */
using Common.Managers.States;

public class GuideState : Menu.PagesState
{
    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
        CategoryPanelScript categoryPanel = connector.GetComponentInChildren<CategoryPanelScript>();
        if (categoryPanel != null)
        {
            categoryPanel.Init(typeof(GuideState));
        }
    }
}
