/*
 * Shows each tutorial prefab at most once per world. When queuedTutorials is set, tutorials must
 * also appear in index order. Progress is saved to WorldPlayerPrefs right away, both the last
 * index shown and a flag for each index.
 */
using UnityEngine;
using Common.Managers;
using UnityEngine.Events;

public class TutorialManager : Manager
{
    public UnityEvent tutorialWasShown;

    public GameObject tutorialObjectHighlightPrefab;
    public GameObject[] tutorialPrefabs;

    public bool queuedTutorials = false;
    public bool isInTutorial = false;

    int lastTutorialShown
    {
        get
        {
            // -1 means none has been shown yet, so index 0 is the first one allowed.
            return WorldPlayerPrefs.get.GetInt("tutorial.last.shown", -1);
        }

        set
        {
            WorldPlayerPrefs.get.SetInt("tutorial.last.shown", value);
            WorldPlayerPrefs.get.Save();
        }
    }

    /// <summary>
    /// With queuing on, only lastTutorialShown + 1 passes; after tutorial 2, only 3 may show.
    /// </summary>
    public bool IsThisNextTutorial(int index)
    {
        return
            (!queuedTutorials) ||
            (index == (lastTutorialShown + 1));
    }

    public bool WasTutorialShown(int index)
    {
        return WorldPlayerPrefs.get.GetBool("tutorial.manager.was.shown." + index, false);
    }

    public void ShowTutorial(int index)
    {
        if (!IsThisNextTutorial(index))
        {
            return;
        }

        if (WasTutorialShown(index))
        {
            return;
        }

        // The event fires and progress is saved before the prefab is created, so the same call can
        // never show it twice.
        tutorialWasShown.Invoke();

        lastTutorialShown = index;

        SetTutorialShown(index);
        
        GameObject.Instantiate(tutorialPrefabs[index], Vector3.zero, Quaternion.identity);
    }

    public void SetTutorialShown(int index)
    {
        WorldPlayerPrefs.get.SetBool("tutorial.manager.was.shown." + index, true);
        WorldPlayerPrefs.get.Save();
    }

    public override void Init()
    {
    }
}
