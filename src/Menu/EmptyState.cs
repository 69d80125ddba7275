// A state with no view and no own time scale, for scripted moments where the HUD must be gone.
using Common.Managers.States;

namespace Menu
{
    public class EmptyState : State
    {
    }
}
