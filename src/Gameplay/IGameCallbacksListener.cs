// Something that wants to hear about the game's life: gameplay started, the start's waiting
// screen finished, a restart (a new world), and the two kinds of save.
namespace Gameplay
{
    public interface IGameCallbacksListener
    {
        void OnGameSavedFrequent();
        void OnGameSavedInfrequent();
        void OnGameplayStarted();
        void OnGameplayRestarted();
        void OnGameplayFinishedWaiting();
    }
}
