// Plays a list of tutorial steps over the UI. Each step is shown as a mask over the whole canvas
// with an info panel holding the step's text; a CUSTOM step cuts a hole (a button) over its
// element, and a click through the hole counts as a click on the element. A whole-screen step goes
// on with a tap on the mask. A step goes on by itself after such a click while autoChangeSteps is
// set, otherwise only when NextStep is called. The callbacks of each step run when it is being
// set up (ON_STEP_INIT, before the hole is placed, so they may pick the element), once its mask and
// panel exist (ON_STEP_SPAWN), on the element click (ON_ELEMENT_CLICK) and when it is left
// (ON_STEP_CHANGE).
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

public class GenericTutorial : MonoBehaviour
{
    public enum Shape
    {
        WHOLE_SCREEN_BRIGHT,
        WHOLE_SCREEN_DARK,
        CUSTOM
    }

    public enum CallbackType
    {
        ON_STEP_SPAWN,
        ON_STEP_INIT,
        ON_ELEMENT_CLICK,
        ON_STEP_CHANGE
    }

    [Serializable]
    public class TutorialCallback
    {
        public CallbackType type;
        public Action action;
    }

    [Serializable]
    public class TutorialStep
    {
        public GameObject element;
        public Shape shape;
        public string infoKey;
        public string infoDefaultText;
        public float delayAfter;
        public List<TutorialCallback> tutorialCallbacks = new List<TutorialCallback>();
        public Action<GameObject> configInfoPanelAfterSpawn;
    }

    public TutorialStep[] tutorialSteps = new TutorialStep[0];
    public bool autoChangeSteps = true;
    public bool allowInputThroughMask = false;

    public Color darkMaskColor = new Color(0f, 0f, 0f, 0.75f);
    public Color brightMaskColor = new Color(0f, 0f, 0f, 0f);

    private int currentStep = -1;
    private GameObject spawnedMask;
    private IEnumerator changingStep;
    private bool ended;

    public void StartTutorial()
    {
        ended = false;
        currentStep = -1;
        GoToNextStep();
    }

    // Leaves the current step after the delay (real time); a call while a change is already waiting
    // is ignored.
    public void NextStep(float delay)
    {
        if (ended || changingStep != null)
        {
            return;
        }
        changingStep = WaitAndChangeStep(delay);
        StartCoroutine(changingStep);
    }

    public void EndTutorial()
    {
        ended = true;
        if (changingStep != null)
        {
            StopCoroutine(changingStep);
            changingStep = null;
        }
        DestroyMask();
    }

    private IEnumerator WaitAndChangeStep(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSecondsRealtime(delay);
        }
        changingStep = null;
        if (!ended)
        {
            GoToNextStep();
        }
    }

    private void GoToNextStep()
    {
        if (currentStep >= 0 && currentStep < tutorialSteps.Length)
        {
            RunCallbacks(tutorialSteps[currentStep], CallbackType.ON_STEP_CHANGE);
        }
        DestroyMask();
        if (ended || this == null)
        {
            return;
        }
        currentStep++;
        if (currentStep >= tutorialSteps.Length)
        {
            EndTutorial();
            return;
        }
        ShowStep(tutorialSteps[currentStep]);
    }

    private void ShowStep(TutorialStep step)
    {
        RunCallbacks(step, CallbackType.ON_STEP_INIT);
        if (ended)
        {
            return;
        }

        Transform canvas = Manager.Get<CanvasManager>().canvas.transform;

        spawnedMask = new GameObject("TutorialMask", typeof(RectTransform));
        RectTransform maskRect = spawnedMask.GetComponent<RectTransform>();
        maskRect.SetParent(canvas, false);
        Stretch(maskRect);
        maskRect.SetAsLastSibling();
        Image maskImage = spawnedMask.AddComponent<Image>();
        maskImage.color = step.shape == Shape.WHOLE_SCREEN_BRIGHT ? brightMaskColor : darkMaskColor;
        maskImage.raycastTarget = !allowInputThroughMask;
        if (step.shape != Shape.CUSTOM)
        {
            Button maskButton = spawnedMask.AddComponent<Button>();
            maskButton.interactable = !allowInputThroughMask;
            maskButton.onClick.AddListener(OnMaskClicked);
        }
        else
        {
            SpawnHole(step);
        }

        GameObject infoPanel = SpawnInfoPanel(step, maskRect);
        if (step.configInfoPanelAfterSpawn != null)
        {
            step.configInfoPanelAfterSpawn(infoPanel);
        }

        RunCallbacks(step, CallbackType.ON_STEP_SPAWN);
    }

    private void SpawnHole(TutorialStep step)
    {
        GameObject hole = new GameObject("TutorialHole", typeof(RectTransform));
        RectTransform holeRect = hole.GetComponent<RectTransform>();
        holeRect.SetParent(spawnedMask.transform, false);
        if (step.element != null)
        {
            RectTransform elementRect = step.element.GetComponent<RectTransform>();
            if (elementRect != null)
            {
                holeRect.sizeDelta = elementRect.rect.size;
            }
            holeRect.position = step.element.transform.position;
        }
        Image holeImage = hole.AddComponent<Image>();
        holeImage.color = new Color(1f, 1f, 1f, 0f);
        Button holeButton = hole.AddComponent<Button>();
        holeButton.onClick.AddListener(() => OnElementClicked(step));
    }

    private GameObject SpawnInfoPanel(TutorialStep step, RectTransform parent)
    {
        GameObject panel = new GameObject("TutorialInfo", typeof(RectTransform));
        RectTransform panelRect = panel.GetComponent<RectTransform>();
        panelRect.SetParent(parent, false);
        panelRect.anchorMin = new Vector2(0.1f, 0.02f);
        panelRect.anchorMax = new Vector2(0.9f, 0.25f);
        panelRect.sizeDelta = Vector2.zero;
        Image panelImage = panel.AddComponent<Image>();
        panelImage.raycastTarget = false;

        GameObject textObject = new GameObject("TutorialInfoText", typeof(RectTransform));
        RectTransform textRect = textObject.GetComponent<RectTransform>();
        textRect.SetParent(panelRect, false);
        Stretch(textRect);
        Text text = textObject.AddComponent<Text>();
        text.raycastTarget = false;
        text.text = Manager.Get<TranslationsManager>().GetText(step.infoKey, step.infoDefaultText);
        return panel;
    }

    private void OnMaskClicked()
    {
        if (autoChangeSteps && currentStep >= 0 && currentStep < tutorialSteps.Length)
        {
            NextStep(tutorialSteps[currentStep].delayAfter);
        }
    }

    private void OnElementClicked(TutorialStep step)
    {
        if (changingStep != null || ended)
        {
            return;
        }
        RunCallbacks(step, CallbackType.ON_ELEMENT_CLICK);
        if (autoChangeSteps)
        {
            NextStep(step.delayAfter);
        }
    }

    // The list is copied: an ON_STEP_INIT callback may add the step's click callbacks.
    private void RunCallbacks(TutorialStep step, CallbackType type)
    {
        if (step.tutorialCallbacks == null)
        {
            return;
        }
        foreach (TutorialCallback callback in step.tutorialCallbacks.ToArray())
        {
            if (callback.type == type && callback.action != null)
            {
                callback.action();
            }
        }
    }

    private static void Stretch(RectTransform rect)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        rect.anchoredPosition = Vector2.zero;
    }

    private void DestroyMask()
    {
        DestroyUtil.DestroyIfNotNull(spawnedMask);
        spawnedMask = null;
    }

    private void OnDestroy()
    {
        ended = true;
        DestroyMask();
    }
}
