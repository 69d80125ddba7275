/*
 * Interactable that links a world object to one tutorial through a one-based tutorialIndex, which
 * it passes to TutorialManager as the index minus one. Every frame it keeps a single highlight
 * child while the manager reports that tutorial as next, and destroys it otherwise. When the
 * object becomes visible, it shows the tutorial and removes the highlight.
 */
using System;
using Common.Managers;
using UnityEngine;
using Menu;
using Quests;

public class TutorialObject : Interactable
{
    public int tutorialIndex;
    
    GameObject spawnedHighlight;
    
    private void Start()
    {
        moduleToShow = GameplayModules.NONE;
        CheckHighlight();
    }

    private void Update()
    {
        CheckHighlight();
    }

    private void CheckHighlight()
    {
        if (Manager.Get<TutorialManager>().IsThisNextTutorial(tutorialIndex - 1))
        {
            // The null check keeps a single highlight instance instead of spawning a new one every
            // frame.
            if (spawnedHighlight == null)
            {
                spawnedHighlight = Instantiate(Manager.Get<TutorialManager>().tutorialObjectHighlightPrefab, transform);
            }
        }
        else
        {
            DestroyHighlightIfPresent();
        }
    }

    private void DestroyHighlightIfPresent()
    {
        DestroyUtil.DestroyIfNotNull(spawnedHighlight);
    }

    public override void OnVisible(bool becameVisible)
    {
        if (becameVisible)
        {
            ShowTutorial();
        }
    }
    
    public void ShowTutorial()
    {
        if (Manager.Contains<TutorialManager>())
        {
            Manager.Get<TutorialManager>().ShowTutorial(tutorialIndex - 1);
        }
        
        DestroyHighlightIfPresent();
    }
    
    public void AssignToStructure()
    {
        // Needs a BasicStructure on the same object and copies the one-based index into it without
        // subtracting one.
        GetComponent<BasicStructure>().runtimeData.tutorialIndex = tutorialIndex;
    }
}
