/*
 * Clicking the child button asks QuestManager to show the current quest's start, passing false.
 */
using UnityEngine;
using UnityEngine.UI;

using Common.Managers;

public class ActionGoalTrackingItem : MonoBehaviour
{
    Button button;
    // Start is called before the first frame update
    void Start()
    {
        button = GetComponentInChildren<Button>();
        button.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        Manager.Get<QuestManager>().ShowCurrentQuestStart(false);
    }
}
