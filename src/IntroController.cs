/*
 * Runs the intro's UI and its exit to gameplay. Start waits briefly, then takes the dialog text,
 * skip button and text panel from the current Menu.IntroState connector. The skip button and a
 * camera message from the motor named IntroEnd both go through GoToGameplay. That method switches
 * straight to Menu.InitializationState when Gameplay is already active; otherwise it shows a black
 * WaitState, loads Gameplay in Single mode and switches state once the scene is active.
 */
using Common.Managers;
using Common.Managers.States;
using com.ootii.Cameras;
using com.ootii.Messages;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IntroController : MonoBehaviour
{
    private const string INTRO_SHOWN_KEY = "intro_shown_key";


    public GameObject toDestroy;
    public GameObject textObject;
    public Button introSkip;
    public Text dialogText;

    Image[] imagesToChange;
    Text[] textToChange;

    public static bool introExist
    {
        get
        {
            // True when a scene named Intro is in the build.
            return Application.CanStreamedLevelBeLoaded("Intro");
        }
    }

    public static bool wasIntroShown
    {
        get
        {
            return PlayerPrefs.GetInt(INTRO_SHOWN_KEY, 0) == 1;
        }

        set
        {
            PlayerPrefs.SetInt(INTRO_SHOWN_KEY, value ? 1 : 0);
        }
    }

    void Awake()
    {
        // Set as soon as the component wakes, so the flag is already 1 even when the intro is
        // skipped.
        wasIntroShown = true;
    }

    void Start()
    {
        StartCoroutine(AssingReferences());
    }

    public IEnumerator AssingReferences()
    {
        // Realtime wait, unaffected by timeScale; currentState must be a Menu.IntroState by then,
        // since the as-cast yields null otherwise.
        yield return new WaitForSecondsRealtime(0.05f);

        var state = Manager.Get<StateMachineManager>().currentState as Menu.IntroState;

        textObject = state.GetConnector().textObject;
        introSkip = state.GetConnector().introSkip;
        dialogText = state.GetConnector().dialogText;

        imagesToChange = textObject.GetComponentsInChildren<Image>(true);
        textToChange = textObject.GetComponentsInChildren<Text>(true);

        dialogText.text = string.Empty;

        introSkip.onClick.AddListener(() =>
        {
            GoToGameplay();
        });
    }

    public void SetText(string key)
    {
        textObject.SetActive(true);
        // key must hold a '|': 'a|b' looks up GetText('a', 'b'), and any further segments are
        // ignored.
        var split = key.Split('|');
        dialogText.text = Manager.Get<TranslationsManager>().GetText(split[0], split[1]);
    }

    public void SetTextActive(int enabled)
    {
        textObject.SetActive(enabled == 1);
    }

    void GoToGameplay()
    {
        if (SceneManager.GetActiveScene().name == "Gameplay")
        {
            SetInitializationState();
            return;
        }

        DestroyUtil.DestroyIfNotNull(toDestroy);

        Manager.Get<StateMachineManager>().PushState<Menu.WaitState>(new Menu.WaitState.WaitStartParameter(true, Color.black,
            (call) =>
            {
                GoToScene.ChangeScene("Gameplay", LoadSceneMode.Single, true, () =>
                {
                call();

                    SetInitializationState();
                });
            }));
    }

    public void StartGame(IMessage message)
    {
        CameraMessage cameraMessage = message as CameraMessage;

        if (cameraMessage.Motor.Name.Equals("IntroEnd"))
        {
            GoToGameplay();
        }
    }

    void SetInitializationState()
    {
        Common.Managers.Manager.Get<Common.Managers.StateMachineManager>().SetState<Menu.InitializationState>();
    }
}
