/*
 * Holds the title screen's UI references and click actions. Init first resolves the buttons from
 * the layout instances TitleState injected, then wires each button's click to the matching action
 * field.
 */
using Common.Managers.States.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class TitleStateConnector : UIConnector
    {
        public InjectPrefab layoutInjector;
        public TitleStateInjectedLayout injectedLayout;
        public Image titleImage;
        public InjectPrefab animatedTitle;
        public Button startGameButton;
        public Button seeOtherGamesButton;
        public Button removeAdsButton;
        public Button restorePurchasesButton;
        public Button facebookButton;
        public Button rateusButton;

        public Action startGameAction;
        public Action removeAdsAction;
        public Action restoreAction;
        public Action rateusAction;
        public Action facebookAction;
        public Action sogAction;

        public void Init()
        {
            AssignReferences();

            // Each listener reads its action field when clicked, so it must be assigned before the
            // first click; a null action throws at click time.
            startGameButton.onClick.AddListener(() => { startGameAction(); });
            removeAdsButton.onClick.AddListener(() => { removeAdsAction(); });
            seeOtherGamesButton.onClick.AddListener(() => { sogAction(); });
            rateusButton.onClick.AddListener(() => { rateusAction(); });
        }

        private void AssignReferences()
        {
            // Keeps a start button assigned earlier, as in logo-with-play mode; otherwise it takes
            // the first Button under the play button slot's spawned instance.
            this.startGameButton = this.startGameButton != null ? this.startGameButton : injectedLayout.playButtonPrefab.injectedInstance.GetComponentInChildren<Button>();
            this.seeOtherGamesButton = injectedLayout.seeOtherGamesButtonPrefab.injectedInstance.GetComponentInChildren<Button>();
            this.removeAdsButton = injectedLayout.removeAdsButtonPrefab.injectedInstance.GetComponentInChildren<Button>();
            this.rateusButton = injectedLayout.rateusButtonPrefab.injectedInstance.GetComponentInChildren<Button>();
        }
    }
}
