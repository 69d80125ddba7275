/*
 * Holds the tap mini-game's buttons, score text and chance indicators, and applies the values that
 * TapMinigameState passes to them.
 */
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class TapMinigameStateConnector : UIConnector
    {
        public Button returnButton = null;
        public Button tapButton = null;

        public GameObject scoreHolder;
        public Text scoreText;

        public GameObject[] chancesIndicators = new GameObject[3];

        /// <summary>
        /// Listeners are added rather than replaced, and a missing button is skipped.
        /// </summary>
        public void Init(System.Action returnButtonAction, System.Action tapButtonAction)
        {
            if (returnButton != null)
                returnButton.onClick.AddListener(() => returnButtonAction());
            if (tapButton != null)
                tapButton.onClick.AddListener(() => tapButtonAction());
        }

        public void ShowChancesLeft(int left)
        {
            // Shows the first left indicators and hides the rest: with three indicators and left
            // 2, indices 0 and 1 show and index 2 hides, while left 0 or below hides all of them.
            for (int i = 0; i < chancesIndicators.Length; i++)
            {
                if (i < left)
                    chancesIndicators[i].SetActive(true);
                else
                    chancesIndicators[i].SetActive(false);
            }
        }

        public void UpdateScore(int score)
        {
            // Unity's null check also treats a destroyed Text as missing.
            if (scoreText)
            {
                scoreText.text = "" + score;
            }
        }

        public void SetUIElementsActive(bool chancesIndicator = true, bool scoreText = true)
        {
            for (int i = 0; i < chancesIndicators.Length; i++)
            {
                chancesIndicators[i].SetActive(chancesIndicator);
            }
            scoreHolder.SetActive(scoreText);
        }
    }
}
