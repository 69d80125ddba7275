/*
 * Builds a three-step crop-harvest tutorial when the object starts and runs it through the
 * GenericTutorial component on the same GameObject. Start fills that component's step array one
 * append at a time, starts it, and raises the TutorialManager flag if that manager is registered.
 * On spawn, the first step checks the farming field: if it is sown it calls ProduceAll, freezes
 * player movement and advances, and if not it ends both the generic tutorial and this generator.
 * The second step finds the harvest button only when the step initialises and forwards clicks to
 * it. The third step ends the tutorial when the step changes, which restores movement and destroys
 * this object.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FarmFieldTutorialGenerator : MonoBehaviour
{
    /// <summary>
    /// The GenericTutorial on this GameObject, which runs the steps. This generator only writes
    /// into its tutorialSteps array and flags.
    /// </summary>
    private GenericTutorial genericTutorial;
    // Start is called before the first frame update
    void Start()
    {
        // This must be resolved before InitTutorial, because every Add step method writes into
        // this component.
        genericTutorial = GetComponent<GenericTutorial>();
        InitTutorial();
        // TutorialManager is optional, so the flag is set only when that manager is registered.
        if (Manager.Contains<TutorialManager>())
        {
            Manager.Get<TutorialManager>().isInTutorial = true;
        }
    }

    private void InitTutorial()
    {
        // The array starts empty so appends begin at index 0. The order of the calls below is the
        // step order: zero step, harvest button, closing message.
        genericTutorial.tutorialSteps = new GenericTutorial.TutorialStep[0];
        AddZeroStep();
        AddSecondStep();
        AddThirdStep();
        genericTutorial.StartTutorial();
    }

    /// <summary>
    /// Grows the array by one on each call. For example, with 2 steps it allocates length 3, copies
    /// indices 0 and 1, and puts step at index 2. Each append copies the whole array.
    /// </summary>
    private void AddTutorialStepToArray(GenericTutorial.TutorialStep step)
    {
        GenericTutorial.TutorialStep[] newSteps = new GenericTutorial.TutorialStep[genericTutorial.tutorialSteps.Length + 1];
        System.Array.Copy(genericTutorial.tutorialSteps, newSteps, newSteps.Length - 1);
        newSteps[newSteps.Length - 1] = step;
        genericTutorial.tutorialSteps = newSteps;
    }

    /// <summary>
    /// Adds an ON_ELEMENT_CLICK callback that invokes onClick on the first Button in buttonGO or
    /// its children. A click on the highlighted element then runs that button's real listeners.
    /// </summary>
    private void AddDefaultButtonCallbacks(GenericTutorial.TutorialStep step, GameObject buttonGO)
    {
        if (step.tutorialCallbacks == null)
        {
            step.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        }
        step.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_ELEMENT_CLICK,
            action = () =>
            {
                buttonGO.GetComponentInChildren<Button>().onClick.Invoke();
            }
        });
    }

    /// <summary>
    /// Finding the target object is deferred to ON_STEP_INIT, so the lookup happens when the step
    /// starts and not when Start builds the steps. The lambda captures step, writes the found
    /// object into step.element, and passes it to addOtherInitialCallbacks, for example to add
    /// click forwarding.
    /// </summary>
    private void AddElementToClickOnSpawn(GenericTutorial.TutorialStep step, System.Func<GameObject> getGO, System.Action<GenericTutorial.TutorialStep, GameObject> addOtherInitialCallbacks = null)
    {
        if (step.tutorialCallbacks == null)
        {
            step.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        }
        step.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_STEP_INIT,
            action = () =>
            {
                step.element = getGO();
                if (addOtherInitialCallbacks != null)
                    addOtherInitialCallbacks(step, step.element);
            }
        });
    }

    /// <summary>
    /// Waits waitTime seconds of real time, which Time.timeScale does not affect. It then checks
    /// every frame until the current state is GameplayState, re-enables automatic step changes,
    /// blocks input through the mask and calls NextStep(1).
    /// </summary>
    private IEnumerator ContinueWhenPickupFinished(float waitTime = 4)
    {
        yield return new WaitForSecondsRealtime(waitTime);
        while (!(Manager.Get<StateMachineManager>().currentState is GameplayState))
        {
            yield return new WaitForEndOfFrame();
        }
        genericTutorial.autoChangeSteps = true;
        genericTutorial.allowInputThroughMask = false;
        genericTutorial.NextStep(1);
    }

    /// <summary>
    /// force skips restoring movement. The zero step passes true on an unsown field, where it
    /// returns before it has changed the movement mode.
    /// </summary>
    private void EndTutorial(bool force = false)
    {
        if(Manager.Contains<TutorialManager>())
        {
            Manager.Get<TutorialManager>().isInTutorial = false;
        }
        // Unity defers Destroy to the end of the frame, so the movement restore below still runs.
        Destroy(this.gameObject);
        if(!force)
        {
            PlayerController playerController = WorldSupervisor.instance.GetPlayerScript();
            playerController.ChangeMovementType(playerController.currentMovementModeInformation.movementModeToReturn);
        }
    }

    // ----------------------------------------
    // STEPS
    // ----------------------------------------
    private void AddZeroStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.element = Manager.Get<CanvasManager>().canvas.gameObject;
        firstStep.shape = GenericTutorial.Shape.WHOLE_SCREEN_BRIGHT;
        firstStep.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        // The ON_STEP_SPAWN callback holds the step's logic, because this step shows no text and
        // only decides whether the tutorial continues.
        firstStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_STEP_SPAWN,
            action = () =>
            {
                FarmingModule farmingModule = Manager.Get<StateMachineManager>().GetStateInstance<GameplayState>().GetModule(GameplayModules.Farming) as FarmingModule;
                // Automatic step changes are turned off, so this step advances only through the
                // NextStep call below. The second step turns them back on.
                genericTutorial.autoChangeSteps = false;
                // The tutorial goes on only if the field is sown. Otherwise both tutorials end and
                // the return stops the movement change below from running.
                if (farmingModule.field.IsFieldSown())
                {
                    farmingModule.field.growingPlaceable.ProduceAll();
                }
                else
                {
                    genericTutorial.EndTutorial();
                    EndTutorial(true);
                    return;
                }
                PlayerController playerController = WorldSupervisor.instance.GetPlayerScript();
                // Sets MovementMode.None and passes the current movement information along.
                // EndTutorial later switches back to that information's movementModeToReturn.
                playerController.ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.None, false, playerController.currentMovementModeInformation));
                genericTutorial.NextStep(0.5f);
                if (Manager.Contains<TutorialManager>())
                {
                    Manager.Get<TutorialManager>().isInTutorial = true;
                }
            }
        });
        // Hides the info panel, since this step has no text to show.
        firstStep.configInfoPanelAfterSpawn = (GameObject p) => { p.SetActive(false); };
        AddTutorialStepToArray(firstStep);
    }

    private void AddFirstStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.17";
        firstStep.element = Manager.Get<CanvasManager>().canvas.gameObject;
        firstStep.infoDefaultText = "The crops seem to be ready to be harvested!";
        firstStep.shape = GenericTutorial.Shape.WHOLE_SCREEN_DARK;
        firstStep.delayAfter = 0.1f;
        firstStep.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        firstStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_STEP_INIT,
            action = () =>
            {
                genericTutorial.autoChangeSteps = true;
                FarmingModule farmingModule = Manager.Get<StateMachineManager>().GetStateInstance<GameplayState>().GetModule(GameplayModules.Farming) as FarmingModule;
            }
        });
        AddTutorialStepToArray(firstStep);
    }

    private void AddSecondStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.18";
        firstStep.infoDefaultText = "Press this button to harvest the crops!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        firstStep.delayAfter = 0.1f;
        // No element is assigned here. The harvest button is looked up at step init, and that call
        // also creates tutorialCallbacks, which the Add below relies on.
        AddElementToClickOnSpawn(firstStep, GetHarvestButton, AddDefaultButtonCallbacks);
        firstStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_STEP_INIT,
            action = () =>
            {
                genericTutorial.autoChangeSteps = true;
            }
        });
        AddTutorialStepToArray(firstStep);
    }

    private GameObject GetHarvestButton()
    {
        // Fetches the GameplayState instance by type, not from currentState, and reads the Farming
        // module's harvest button from it.
        FarmingModule farmingModule = Manager.Get<StateMachineManager>().GetStateInstance<GameplayState>().GetModule(GameplayModules.Farming) as FarmingModule;
        return farmingModule.harvestButton.gameObject;
    }

    private void AddThirdStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.21";
        firstStep.element = Manager.Get<CanvasManager>().canvas.gameObject;
        firstStep.infoDefaultText = "Keep tapping the button untill you harvest everything from the field!";
        firstStep.shape = GenericTutorial.Shape.WHOLE_SCREEN_BRIGHT;
        firstStep.delayAfter = 0.1f;
        firstStep.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        firstStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_STEP_CHANGE,
            action = () =>
            {
                EndTutorial();
            }
        });
        AddTutorialStepToArray(firstStep);
    }
}
