/*
 * Runs one timed gathering interaction at a time. PerformAction locks player movement and the
 * gameplay buttons, plays the gather animation at a speed that fits the item's gather time, and
 * starts a coroutine on the ItemManager. That coroutine finishes the interaction, then restores
 * movement, and restores the buttons a little later. The isPerforming flag is shared by both, so
 * repeat calls are dropped until the coroutine ends.
 */
using System.Collections;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;

public class GatherAction
{
    private bool isPerforming;

    public void PerformAction(GameObject obj, CollectableInteractable interactable, PlayerController controller)
    {
        if (isPerforming)
        {
            return;
        }
        isPerforming = true;
        controller.EnableMovement(false);
        EnableGameplayButtons(false);
        float time = Manager.Get<ItemManager>().GetGatherTime(interactable.collectable);
        // The animation speed is the inverse of the gather time, so one cycle fills it: a 2 s
        // gather plays at speed 0.5.
        obj.GetComponentInChildren<Animator>().SetFloat("Speed", 1f / time);
        obj.GetComponentInChildren<Animator>().SetTrigger("StartGathering");
        // GatherAction has no base class and cannot start coroutines itself, so it borrows the
        // ItemManager to host this one.
        Manager.Get<ItemManager>().StartCoroutine(WaitAndCallback(time, interactable, controller));
    }

    public void EnableGameplayButtons(bool enabled)
    {
        // When another state is current, such as a pushed menu, the buttons are left as they are.
        GameplayState state = Manager.Get<StateMachineManager>().currentState as GameplayState;
        if (state == null)
        {
            return;
        }
        state.EnableButtons(enabled);
    }

    public IEnumerator WaitAndCallback(float time, CollectableInteractable interactable, PlayerController controller)
    {
        interactable.OnInteractionStart();
        yield return new WaitForSeconds(time + 0.02f);
        if (interactable.OnInteractionEnd())
        {
            controller.ClearRaycaster();
        }
        isPerforming = false;
        controller.EnableMovement(true);
        // Real time is used here, so the 0.1 s delay before the buttons come back does not depend
        // on Time.timeScale.
        yield return new WaitForSecondsRealtime(0.1f);
        EnableGameplayButtons(true);
    }
}
