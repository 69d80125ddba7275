/*
 * Builds and starts a three-step tutorial on the GenericTutorial beside it and raises the
 * TutorialManager flag if that manager is registered. A blank pause step locks the player's
 * movement and moves on by itself. A dark full-screen text step follows, and the last step
 * highlights the catalog button and forwards clicks to it. Leaving that step calls EndTutorial,
 * which clears the flag, destroys this object and restores the player's movement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using Menu;
using UnityEngine;
using UnityEngine.UI;

public class FarmWellTutorialGenerator : MonoBehaviour
{
    GenericTutorial genericTutorial;

    void Start ()
    {
        genericTutorial = GetComponent<GenericTutorial>();
        InitTutorial();
        if (Manager.Contains<TutorialManager>())
        {
            Manager.Get<TutorialManager>().isInTutorial = true;
        }
    }

    void InitTutorial()
    {
        // Starting from an empty array means the run holds exactly the three steps below, in this
        // order.
        genericTutorial.tutorialSteps = new GenericTutorial.TutorialStep[0];
        AddZeroStep();
        AddFirstStep();
        AddSecondStep();
        genericTutorial.StartTutorial();
    }

    void AddTutorialStepToArray(GenericTutorial.TutorialStep step)
    {
        // Each call copies the old steps into an array one slot longer and puts the new step last,
        // so 2 steps become 3 with the new one at index 2.
        GenericTutorial.TutorialStep[] newArray =
            new GenericTutorial.TutorialStep[genericTutorial.tutorialSteps.Length + 1];
        Array.Copy(genericTutorial.tutorialSteps, newArray, (newArray.Length - 1));
        newArray[newArray.Length - 1] = step;
        genericTutorial.tutorialSteps = newArray;
    }
    #region Utility Methods

    void AddDefaultButtonCallbacks(GenericTutorial.TutorialStep step, GameObject buttonGO)
    {
        if (step.tutorialCallbacks == null)
        {
            step.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        }

        // Passes the tutorial's click on the element to the first Button in it or its children.
        step.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback
        {
            type = GenericTutorial.CallbackType.ON_ELEMENT_CLICK,
            action = delegate { buttonGO.GetComponentInChildren<Button>().onClick.Invoke(); }
        });
    }

    void AddElementToClickOnSpawn(GenericTutorial.TutorialStep step, Func<GameObject> getGO, Action<GenericTutorial.TutorialStep, GameObject> addOtherInitialCallbacks = null)
    {
        if (step.tutorialCallbacks == null)
        {
            step.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        }

        step.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback
        {
            type = GenericTutorial.CallbackType.ON_STEP_INIT,
            action = delegate
            {
                // The element is looked up when the step initialises, so the button only has to
                // exist by then.
                step.element = getGO();

                if (addOtherInitialCallbacks != null)
                {
                    addOtherInitialCallbacks(step, step.element);
                }
            }
        });
    }

    IEnumerator ContinueWhenPickupFinished(float waitTime = 4f)
    {
        // Waits in real time, ignoring Time.timeScale, then checks once per frame until the state
        // machine is in a GameplayState before moving the run on.
        yield return new WaitForSecondsRealtime(waitTime);

        while (!(Manager.Get<StateMachineManager>().currentState is GameplayState))
        {
            yield return new WaitForEndOfFrame();
        }
        
        genericTutorial.autoChangeSteps = true;
        genericTutorial.allowInputThroughMask = false;
        genericTutorial.NextStep(1f);
    }
    void EndTutorial()
    {
        if (Manager.Contains<TutorialManager>())
        {
            Manager.Get<TutorialManager>().isInTutorial = false;
        }
        // Unlike FarmMainTutorialGenerator.EndTutorial, this always restores movement and has no
        // camera target to destroy.
        Destroy(gameObject);
        var controller = WorldSupervisor.instance.GetPlayerScript();
        controller.ChangeMovementType(controller.currentMovementModeInformation.movementModeToReturn);
    }
    #endregion
    void AddZeroStep()
    {
        GenericTutorial.TutorialStep zeroStep = new GenericTutorial.TutorialStep();
        zeroStep.element = Manager.Get<CanvasManager>().canvas.gameObject;
        zeroStep.shape = GenericTutorial.Shape.WHOLE_SCREEN_BRIGHT;
        zeroStep.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        zeroStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback
        {
            type = GenericTutorial.CallbackType.ON_STEP_SPAWN,
            action = delegate
            {
                // With auto change off, only this NextStep call with 0.5 leaves the pause; the
                // first step turns auto change back on.
                genericTutorial.autoChangeSteps = false;
                genericTutorial.NextStep(0.5f);
                PlayerController controller = WorldSupervisor.instance.GetPlayerScript();
                // Movement stays locked to None, with cancelling off, until EndTutorial switches
                // to movementModeToReturn.
                controller.ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(
                    PlayerMovement.MovementMode.None,canCancel: false, currentInformation: controller.currentMovementModeInformation));
                
                if (Manager.Contains<TutorialManager>())
                {
                    Manager.Get<TutorialManager>().isInTutorial = true;
                }
            }
        });
        // Hiding the panel means the pause step shows no text.
        zeroStep.configInfoPanelAfterSpawn = delegate (GameObject p)
        {
            p.SetActive(false);
        };
        AddTutorialStepToArray(zeroStep);
    }
    void AddFirstStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.22";
        firstStep.element = Manager.Get<CanvasManager>().canvas.gameObject;
        firstStep.infoDefaultText = "You can draw water from it for your animals and plants.";
        firstStep.shape = GenericTutorial.Shape.WHOLE_SCREEN_DARK;
        firstStep.delayAfter = 0.1f;
        firstStep.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        firstStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_STEP_INIT,
            action = delegate { genericTutorial.autoChangeSteps = true; }
        });
        AddTutorialStepToArray(firstStep);
    }
    void AddSecondStep()
    {
        GenericTutorial.TutorialStep secondStep = new GenericTutorial.TutorialStep();
        secondStep.infoKey = "tutorial.text.23";
        secondStep.infoDefaultText = "Tap on this icon to decorate your farm. Now you know everything - good luck!";
        secondStep.shape = GenericTutorial.Shape.CUSTOM;
        secondStep.delayAfter = 0.1f;
        AddElementToClickOnSpawn(secondStep, GetCatalogButton, AddDefaultButtonCallbacks);
        // Adding to tutorialCallbacks directly works because AddElementToClickOnSpawn has just
        // created the list.
        secondStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_STEP_CHANGE,
            action = delegate
            {
                EndTutorial();
            }
        });
        AddTutorialStepToArray(secondStep);
    }
    GameObject GetCatalogButton()
    {
        // The cast throws if the current state is not a GameplayState, so this step must start
        // during gameplay.
        GameplayState state = (GameplayState) Manager.Get<StateMachineManager>().currentState;
        return state.GetButton(GameplayButtons.Catalog);
    }
}
