/*
 * Builds the seven-step farming tutorial in code and hands it to the GenericTutorial on the same
 * object, which then runs it. Start fetches the components, and InitTutorial appends each step
 * through AddTutorialStepToArray before starting the run, so the call order there is the step
 * order. Steps that point at buttons look them up only when they initialise, then pass the
 * tutorial's element click on to the real button. Leaving the last step calls EndTutorial, which
 * clears the manager's tutorial flag, destroys this object and the camera target, and gives the
 * player back their movement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using Menu;
using UnityEngine;
using UnityEngine.UI;

public class FarmMainTutorialGenerator : MonoBehaviour
{
    private GenericTutorial genericTutorial;
    private StringsContainer pathsContainer;

    /// <summary>
    /// World position of the empty object the camera follows in step one; a value set in the
    /// Inspector replaces this default.
    /// </summary>
    public Vector3 flowerPosition = new Vector3(140.88f, 0.76f, 552.98f);
    public GameObject flowerMockPrefab;

    /// <summary>
    /// Camera target made by SpawnFlower when step one initialises and destroyed by EndTutorial; it
    /// is null before that.
    /// </summary>
    GameObject flower;

    void Start ()
    {
        // GenericTutorial must be on this same object, because InitTutorial writes into it
        // directly.
        genericTutorial = GetComponent<GenericTutorial>();
        pathsContainer = GetComponent<StringsContainer>();
        InitTutorial();
    }

    void InitTutorial()
    {
        // Starting from an empty array means the run holds exactly the steps appended below,
        // whatever the component held before.
        genericTutorial.tutorialSteps = new GenericTutorial.TutorialStep[0];

        // Run order is indices 0 to 6: zero, first, second, third, fourth, zero again, fifth, so
        // the blank pause plays at the start and again before the closing message.
        AddZeroStep();
        AddFirstStep();
        AddSecondStep();
        AddThirdStep();
        AddFourthStep();
        AddZeroStep();
        AddFifthStep();

        // The run starts only after every step is in place, because AddTutorialStepToArray
        // replaces the array instead of growing it.
        genericTutorial.StartTutorial();
    }

    void AddTutorialStepToArray(GenericTutorial.TutorialStep step)
    {
        // Each call grows the array by one: with 3 steps, a 4-slot array is made, the old entries
        // are copied to indices 0-2 and the new step goes to index 3.
        GenericTutorial.TutorialStep[] newArray =
            new GenericTutorial.TutorialStep[genericTutorial.tutorialSteps.Length + 1];
        Array.Copy(genericTutorial.tutorialSteps, newArray, (newArray.Length - 1));
        newArray[newArray.Length - 1] = step;
        genericTutorial.tutorialSteps = newArray;
    }
    
    #region Generation methods
    void AddZeroStep()
    {
        // Blank pause step: it targets the canvas with a bright full-screen shape and hides the
        // info panel right after spawning, so no text shows.
        GenericTutorial.TutorialStep zeroStep = new GenericTutorial.TutorialStep();
        zeroStep.element = Manager.Get<CanvasManager>().canvas.gameObject;
        zeroStep.shape = GenericTutorial.Shape.WHOLE_SCREEN_BRIGHT;
        zeroStep.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        zeroStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback
        {
            type = GenericTutorial.CallbackType.ON_STEP_SPAWN,
            action = delegate
            {
                // With auto change off, only this NextStep call with 2.5 moves the run on; the
                // step that follows each pause turns auto change back on in its init callback.
                genericTutorial.autoChangeSteps = false;
                genericTutorial.NextStep(2.5f);
                if (Manager.Contains<TutorialManager>())
                {
                     Manager.Get<TutorialManager>().isInTutorial = true;
                }
            }
        });
        zeroStep.configInfoPanelAfterSpawn = delegate (GameObject p)
        {
            p.SetActive(false);
        };
        AddTutorialStepToArray(zeroStep);
    }

    void AddFirstStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.element = Manager.Get<CanvasManager>().canvas.gameObject;
        firstStep.infoKey = "tutorial.text.1";
        firstStep.infoDefaultText ="Welcome young farmer! It's time for you to learn the basics of farming! Let's start with the simplest task and tend to the field first!";
        firstStep.shape = GenericTutorial.Shape.WHOLE_SCREEN_DARK;
        firstStep.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        firstStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_STEP_INIT,
            action = delegate
            {
                genericTutorial.autoChangeSteps = true;
                // The flower must exist before the camera is given it as a target.
                SpawnFlower();
                WorldSupervisor.instance.GetPlayerScript().cameraController.SetTarget(flower);
                PlayerController controller = WorldSupervisor.instance.GetPlayerScript();
                // Locks the player into the None movement mode with cancelling off; EndTutorial
                // later switches to the current information's movementModeToReturn.
                controller.ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(
                    PlayerMovement.MovementMode.None,canCancel: false, currentInformation: controller.currentMovementModeInformation));
            }
        });
        AddTutorialStepToArray(firstStep);
    }

    void AddSecondStep()
    {
        GenericTutorial.TutorialStep secondStep = new GenericTutorial.TutorialStep();
        secondStep.infoKey = "tutorial.text.2";
        secondStep.infoDefaultText = "Press this button to show available seeds!";
        secondStep.shape = GenericTutorial.Shape.CUSTOM;
        secondStep.delayAfter = 0.1f;
        // The sow button is looked up when the step initialises, and the callback that forwards
        // clicks to it is added at that moment.
        AddElementToClickOnSpawn(secondStep, GetButtonSow, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(secondStep);
    }


    GameObject GetButtonSow()
    {
        FarmingModule module =
            (FarmingModule) Manager.Get<StateMachineManager>().GetStateInstance<GameplayState>()
                .GetModule(GameplayModules.Farming);
        // The Farming module must be a FarmingModule, or the cast throws.
        return module.interactButton.gameObject;
    }
    

    void AddThirdStep()
    {
        GenericTutorial.TutorialStep thirdStep = new GenericTutorial.TutorialStep();

        thirdStep.infoKey = "tutorial.text.3";
        thirdStep.infoDefaultText = "Now you can choose what you want to sow!";
        thirdStep.shape = GenericTutorial.Shape.CUSTOM;
        AddElementToClickOnSpawn(thirdStep, GetFirstSeedButton, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(thirdStep);
    }

    GameObject GetFirstSeedButton()
    {
        FarmingModule module =
            (FarmingModule) Manager.Get<StateMachineManager>().GetStateInstance<GameplayState>()
                .GetModule(GameplayModules.Farming);
        // Step three needs at least one seed button; an empty seedButtons throws here.
        return module.seedButtons[0].gameObject;
    }
    void AddFourthStep()
    {
        GenericTutorial.TutorialStep fourthStep = new GenericTutorial.TutorialStep();

        fourthStep.infoKey = "tutorial.text.4";
        fourthStep.infoDefaultText = "The field needs to be properly irrigated for your plants to grow!";
        fourthStep.shape = GenericTutorial.Shape.CUSTOM;
        fourthStep.delayAfter = 0.5f;

        // Targets the same interact button as the second step, so the player presses it a second
        // time.
        AddElementToClickOnSpawn(fourthStep, GetButtonSow, AddDefaultButtonCallbacks);

        AddTutorialStepToArray(fourthStep);
    }

    void AddFifthStep()
    {
        GenericTutorial.TutorialStep fifthStep = new GenericTutorial.TutorialStep();
        fifthStep.element = Manager.Get<CanvasManager>().canvas.gameObject;
        fifthStep.infoKey = "tutorial.text.5";
        fifthStep.infoDefaultText = "Well done! Now, while the plants are growing let's go and take care of our chickens!";
        fifthStep.shape = GenericTutorial.Shape.WHOLE_SCREEN_DARK;
        fifthStep.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        fifthStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_STEP_INIT,
            action = delegate { genericTutorial.autoChangeSteps = true; }
        });
        
        // Moving off this final step runs EndTutorial with force false, so the player's movement
        // is restored too.
        fifthStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_STEP_CHANGE,
            action = delegate
            {
                FarmingModule module =
                    (FarmingModule) Manager.Get<StateMachineManager>().GetStateInstance<GameplayState>()
                        .GetModule(GameplayModules.Farming);
                EndTutorial(force: false);
            }
        });
        AddTutorialStepToArray(fifthStep);
    }

    void AddSixthStep()
    {
        
    }
    #endregion
    
    #region Utility methods

    void SpawnFlower()
    {
        // An empty GameObject with no components, used only as a position for the camera to
        // follow.
        flower = new GameObject();
        flower.transform.position = flowerPosition;
    }
    
    void EndTutorial(bool force = false)
    {
        if (Manager.Contains<TutorialManager>())
        {
            Manager.Get<TutorialManager>().isInTutorial = false;
        }
        
        // Unity applies Destroy at the end of the frame, so the rest of this method still runs.
        Destroy(gameObject);
        DestroyUtil.DestroyIfNotNull(flower);
        // When force is true, the player stays in the movement mode they are currently in.
        if (!force)
        {
            var controller = WorldSupervisor.instance.GetPlayerScript();
            controller.ChangeMovementType(controller.currentMovementModeInformation.movementModeToReturn);
        }
    }
    
    void AddDefaultButtonCallbacks(GenericTutorial.TutorialStep step, GameObject buttonGO)
    {
        if (step.tutorialCallbacks == null)
        {
            step.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        }

        // A tutorial click on the highlighted element is passed to the first Button in that
        // element or its children, which runs its onClick listeners.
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
                // getGO runs at step init rather than at build time, so it sees the UI as it is
                // when the run reaches this step.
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
        // A real-time wait is not affected by Time.timeScale; after it, the loop checks once per
        // frame until the current state is a GameplayState, and only then re-enables auto change,
        // blocks input through the mask and calls NextStep with 1.
        yield return new WaitForSecondsRealtime(waitTime);

        while (!(Manager.Get<StateMachineManager>().currentState is GameplayState))
        {
            yield return new WaitForEndOfFrame();
        }
        
        genericTutorial.autoChangeSteps = true;
        genericTutorial.allowInputThroughMask = false;
        genericTutorial.NextStep(1f);
    }
    #endregion
}
