/*
 * Holds the intro screen's UI references: a text object, a skip button and the dialog text.
 */
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class IntroStateConnector : UIConnector
    {
        public GameObject textObject;
        public Button introSkip;
        public Text dialogText;
    }
}
