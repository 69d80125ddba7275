/*
 * Builds a twelve-step tutorial that moves through the hen house, the building menu and the
 * marketplace, then shows a closing message. Nearly every step uses AddElementToClickOnSpawn, so
 * its highlighted button is looked up only when the step initialises, and a callback forwards the
 * tutorial's click to that button. Most lookups cast the state machine's currentState to one
 * particular state type, such as GeneratingStructureState, BuildingState or MarketplaceState. Each
 * step therefore expects the game to be in that state when it begins. After starting the tutorial,
 * InitTutorial freezes player movement and resets the player mode. The last step's change restores
 * movement, clears the TutorialManager flag and destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FarmHenHouseTutorialGenerator : MonoBehaviour
{
    private GenericTutorial genericTutorial;
    private StringsContainer pathsContainer;
    void Start()
    {
        // Both components are read from this GameObject before InitTutorial runs.
        genericTutorial = GetComponent<GenericTutorial>();
        pathsContainer = GetComponent<StringsContainer>();
        InitTutorial();
        if (Manager.Contains<TutorialManager>())
        {
            Manager.Get<TutorialManager>().isInTutorial = true;
        }
    }

    private void InitTutorial()
    {
        // The array starts empty, and the twelve calls below fill indices 0 through 11 in the
        // order they run.
        genericTutorial.tutorialSteps = new GenericTutorial.TutorialStep[0];
        AddFirstStep();
        AddSecondStep();
        AddThirdStep();
        AddThirdAndAHalfStep();
        AddFourthStep();
        AddFifthStep();
        AddSixthStep();
        AddSeventhStep();
        AddEighthStep();
        AddNinthStep();
        AddTenthStep();
        AddEleventhStep();
        genericTutorial.StartTutorial();
        // Movement changes only after StartTutorial. MovementMode.None is built from the current
        // movement information, the player gets a new PlayerMode, and TryToUpdateGameplay is
        // called. EndTutorial later switches back to movementModeToReturn.
        PlayerController playerController = WorldSupervisor.instance.GetPlayerScript();
        playerController.ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.None, false, playerController.currentMovementModeInformation));
        playerController.ChangePlayerMode(new PlayerMode());
        playerController.TryToUpdateGameplay();
    }

    /// <summary>
    /// Appends by copying into an array one longer. For example, 11 steps become 12, with the new
    /// step at index 11.
    /// </summary>
    private void AddTutorialStepToArray(GenericTutorial.TutorialStep step)
    {
        GenericTutorial.TutorialStep[] newSteps = new GenericTutorial.TutorialStep[genericTutorial.tutorialSteps.Length + 1];
        System.Array.Copy(genericTutorial.tutorialSteps, newSteps, newSteps.Length - 1);
        newSteps[newSteps.Length - 1] = step;
        genericTutorial.tutorialSteps = newSteps;
    }

    /// <summary>
    /// A full-screen step with a hidden panel that, on spawn, turns off automatic changes and
    /// advances with NextStep(0.5f).
    /// </summary>
    private void AddZeroStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.element = Manager.Get<CanvasManager>().canvas.gameObject;
        firstStep.shape = GenericTutorial.Shape.WHOLE_SCREEN_BRIGHT;
        firstStep.tutorialCallbacks = new List<GenericTutorial.TutorialCallback>();
        firstStep.tutorialCallbacks.Add(new GenericTutorial.TutorialCallback()
        {
            type = GenericTutorial.CallbackType.ON_STEP_SPAWN,
            action = () =>
            {
                genericTutorial.autoChangeSteps = false;
                genericTutorial.NextStep(0.5f);
            }
        });
        firstStep.configInfoPanelAfterSpawn = (GameObject p) => { p.SetActive(false); };
        AddTutorialStepToArray(firstStep);
    }

    private void AddFirstStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.6";
        firstStep.infoDefaultText = "Let's check on our chickens! Press this button to see what's going on in the coop!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        firstStep.delayAfter = 0.1f;
        // The coop's open button is looked up at init and clicks on it are forwarded, like most
        // steps that follow.
        AddElementToClickOnSpawn(firstStep, GetManageButton, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(firstStep);
    }

    private GameObject GetManageButton()
    {
        // Uses the GameplayState instance fetched by type, not currentState, so this lookup does
        // not depend on which state is active.
        GeneratingStructureModule module = Manager.Get<StateMachineManager>().GetStateInstance<GameplayState>().GetModule(GameplayModules.GeneratingStructure) as GeneratingStructureModule;
        return module.openButton.gameObject;
    }

    private void AddSecondStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.7";
        firstStep.infoDefaultText = "The chickens are hungry! You have to feed them or they won't lay any eggs!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        firstStep.delayAfter = 0.1f;
        AddElementToClickOnSpawn(firstStep, GetFodderButton, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(firstStep);
    }

    private GameObject GetFodderButton()
    {
        // Expects the hen-house screen to be the current state. The as cast gives null for any
        // other state type.
        GeneratingStructureState state = Manager.Get<StateMachineManager>().currentState as GeneratingStructureState;
        return state.GetFirstRefillButton();
    }

    private void AddThirdStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.8";
        firstStep.infoDefaultText = "You can make your chickens lay eggs faster! This time it won't cost you anything!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        // Unlike most steps, this one and the egg-collect step set no delayAfter.
        AddElementToClickOnSpawn(firstStep, GetGenerateNowButton, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(firstStep);
    }

    private GameObject GetGenerateNowButton()
    {
        GeneratingStructureState state = Manager.Get<StateMachineManager>().currentState as GeneratingStructureState;
        return state.GetGenerateNowButton();
    }

    private void AddThirdAndAHalfStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.9";
        firstStep.infoDefaultText = "Now collect all the eggs!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        AddElementToClickOnSpawn(firstStep, GetCollectButton, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(firstStep);
    }

    private GameObject GetCollectButton()
    {
        GeneratingStructureState state = Manager.Get<StateMachineManager>().currentState as GeneratingStructureState;
        return state.GetCollectButton();
    }

    private void AddFourthStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.10";
        firstStep.infoDefaultText = "Let's go to the marketplace and sell some eggs now!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        firstStep.delayAfter = 0.1f;
        // The close button comes from the same GeneratingStructureState as the three steps before
        // it.
        AddElementToClickOnSpawn(firstStep, GetCloseButton, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(firstStep);
    }

    private GameObject GetCloseButton()
    {
        GeneratingStructureState state = Manager.Get<StateMachineManager>().currentState as GeneratingStructureState;
        return state.GetCloseButton();
    }

    private void AddFifthStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.11";
        firstStep.infoDefaultText = "First, open the building menu!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        firstStep.delayAfter = 0.1f;
        AddElementToClickOnSpawn(firstStep, GetBuildButton, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(firstStep);
    }

    private GameObject GetBuildButton()
    {
        // Expects GameplayState to be current again, so after the close click the Build button is
        // read from that state.
        GameplayState state = Manager.Get<StateMachineManager>().currentState as GameplayState;
        return state.GetButton(GameplayButtons.Build);
    }

    private void AddSixthStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.12";
        firstStep.infoDefaultText = "Now, select the marketplace tab!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        firstStep.delayAfter = 0.1f;
        AddElementToClickOnSpawn(firstStep, GetMarketplaceButton, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(firstStep);
    }

    private GameObject GetMarketplaceButton()
    {
        BuildingState state = Manager.Get<StateMachineManager>().currentState as BuildingState;
        return state.GetMarketButton();
    }

    private void AddSeventhStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.13";
        firstStep.infoDefaultText = "Set the number of eggs you want to sell!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        firstStep.delayAfter = 0.1f;
        // Uses AddEggButtonCallbacks instead of the default forwarding, so the plus button's own
        // onClick is not invoked.
        AddElementToClickOnSpawn(firstStep, GetEggPlusButton, AddEggButtonCallbacks);
        AddTutorialStepToArray(firstStep);
    }

    private GameObject GetEggPlusButton()
    {
        MarketplaceState state = Manager.Get<StateMachineManager>().currentState as MarketplaceState;
        // Takes the first plus button of the marketplace, so the sell amount changes only for the
        // first item.
        return state.GetFirstPlusButton();
    }

    private void AddEighthStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.14";
        firstStep.infoDefaultText = "And sell them to get coins!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        firstStep.delayAfter = 0.1f;
        AddElementToClickOnSpawn(firstStep, GetSellButton, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(firstStep);
    }

    private GameObject GetSellButton()
    {
        MarketplaceState state = Manager.Get<StateMachineManager>().currentState as MarketplaceState;
        return state.GetFirstAcceptButton();
    }

    private void AddNinthStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.15";
        firstStep.infoDefaultText = "Now, that you've earned some coins it's time to expand your farm!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        firstStep.delayAfter = 0.1f;
        // Returns to building through the marketplace state's own build button, which is a
        // different lookup from GetBuildButton on GameplayState.
        AddElementToClickOnSpawn(firstStep, GetBuildButtonMng, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(firstStep);
    }

    private GameObject GetBuildButtonMng()
    {
        MarketplaceState state = Manager.Get<StateMachineManager>().currentState as MarketplaceState;
        return state.GetBuildButton();
    }

    private void AddTenthStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.16";
        firstStep.infoDefaultText = "Let's build a barn and get some cows!";
        firstStep.shape = GenericTutorial.Shape.CUSTOM;
        firstStep.delayAfter = 0.1f;
        // The barn step uses the first build button of BuildingState, read at init after the
        // previous click.
        AddElementToClickOnSpawn(firstStep, GetBarnBuildButton, AddDefaultButtonCallbacks);
        AddTutorialStepToArray(firstStep);
    }

    private void AddEleventhStep()
    {
        GenericTutorial.TutorialStep firstStep = new GenericTutorial.TutorialStep();
        firstStep.infoKey = "tutorial.text.17";
        firstStep.infoDefaultText = "Great! Now let's go and check on the field";
        // The element is set directly to the canvas with a bright full-screen shape, so no lookup
        // is deferred for this closing message.
        firstStep.element = Manager.Get<CanvasManager>().canvas.gameObject;
        firstStep.shape = GenericTutorial.Shape.WHOLE_SCREEN_BRIGHT;
        firstStep.delayAfter = 0.1f;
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

    private GameObject GetBarnBuildButton()
    {
        BuildingState state = Manager.Get<StateMachineManager>().currentState as BuildingState;
        // Reads currentState as BuildingState, the same state type the marketplace tab lookup
        // expects.
        return state.GetFirstBuildButton();
    }

    /// <summary>
    /// Unlike the version with a force flag, this one always restores movement, because
    /// InitTutorial always changes it.
    /// </summary>
    private void EndTutorial()
    {
        if(Manager.Contains<TutorialManager>())
        {
            Manager.Get<TutorialManager>().isInTutorial = false;
        }
        // Destroy is deferred to the end of the frame, so the lines below still run.
        Destroy(this.gameObject);
        PlayerController playerController = WorldSupervisor.instance.GetPlayerScript();
        playerController.ChangeMovementType(playerController.currentMovementModeInformation.movementModeToReturn);
    }

    /// <summary>
    /// Each forwarded click calls ChangeSellAmount(1) on the MarketplaceItem found on buttonGO or
    /// its nearest ancestor. Three taps therefore make three calls of +1.
    /// </summary>
    private void AddEggButtonCallbacks(GenericTutorial.TutorialStep step, GameObject buttonGO)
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
                buttonGO.GetComponentInParent<MarketplaceItem>().ChangeSellAmount(1);
            }
        });
    }

    /// <summary>
    /// Forwards the tutorial's click to the first Button in buttonGO or its children, so that
    /// button's listeners run as if the player had pressed it.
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
    /// Creates the list if needed, then adds an ON_STEP_INIT callback. That callback calls getGO
    /// when the step starts, stores the result in step.element and passes it to
    /// addOtherInitialCallbacks. The lookup therefore sees the state that is current at that
    /// moment.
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
    /// Waits waitTime real-time seconds, then checks each frame until GameplayState is current
    /// before it turns auto-advance back on, blocks input through the mask and calls NextStep(1).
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
}
