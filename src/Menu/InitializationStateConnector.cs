/*
 * Connector type for InitializationState; it adds no behaviour to UIConnector.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Managers.States.UI;
using UnityEngine.SceneManagement;
using BrarimexCommon;
using Common.Managers;

namespace Menu
{
    public class InitializationStateConnector : UIConnector
    {
        void Awake()
        {
        }
    }
}
