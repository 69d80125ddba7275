/*
 * Makes the attached button's only action popping the current state from StateMachineManager, and
 * ensures a CommonButtonController is on the same object.
 */
using Common.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CloseButton:MonoBehaviour
{
    private void Start()
    {
        gameObject.GetOrAddComponent<CommonButtonController>();
        var button =  GetComponent<Button>();
        // Removes all runtime listeners first, so popping the state is the only action this code
        // adds.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(()=> { Manager.Get<StateMachineManager>().PopState(); });

    }
}
