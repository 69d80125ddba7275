/*
 * Base for paid tap minigames: Interact charges ticketCost through SoftCurrencyManager and on
 * success switches the state machine to TapMinigameState, passing this instance in the start
 * parameter; on failure it shows a translated toast for two seconds. Subclasses fill in the empty
 * hooks.
 */
using Common.Managers;
using Common.Managers.States;
using static LowPolyStatSender;
using Menu;
using UnityEngine;

public class TapMinigameInit
{

}

public class TapMinigame : MonoBehaviour
{

    public virtual int ticketCost
    {
        get
        {
            // Default fee; ThrowMinigame overrides it with a configured value.
            return 10;
        }
    }

    public virtual void Interact()
    {
        Manager.Get<SoftCurrencyManager>().TryToBuySomething(ticketCost, () =>
        {

            StateMachineManager manager = Manager.Get<StateMachineManager>();
            TapMinigameState.TapMinigameStateStartParameter startParam = new TapMinigameState.TapMinigameStateStartParameter();
            startParam.minigame = this;
            manager.SetState<TapMinigameState>(startParam);

        }, () =>
        {
            Manager.Get<ToastManager>().ShowToast(Manager.Get<TranslationsManager>().GetText("toast.notenoughcoin", "NOT ENOUGH COINS!"), 2f);
        });
    }

    public virtual void InitMinigame(TapMinigameInit init) { }

    public virtual void OnTap() { }
    public virtual void OnFailedTap() { }
    public virtual void OnSuccesfulTap() { }
    public virtual void OnReward() { }

    public virtual void StartGame()
    {
        // Starting always goes through Restart, so subclasses create their first round there.
        Restart();
    }

    public virtual void Restart()
    {

    }

    public virtual void EndGame()
    {

    }
}
