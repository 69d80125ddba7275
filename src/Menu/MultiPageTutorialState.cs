/*
 * A tutorial told in pages, each an image and a translated text. The right button turns to the
 * next page and closes the state on the last one; the left button turns back and is hidden on the
 * first page. The first-run tutorial and the guide tab both show such pages.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using UnityEngine;

namespace Menu
{
    public class MultiPageTutorialState : PagesState
    {
    }

    public abstract class PagesState : LowPolyState<MultiPageTutorialStateConnector>
    {
        [Serializable]
        public class Page
        {
            public Sprite image;
            public string textKey;
            public string defaultText;
        }

        public List<Page> pages = new List<Page>();

        private int currentPage;

        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            currentPage = 0;
            connector.onLeftButtonClicked = PreviousPage;
            connector.onRightButtonClicked = NextPage;
            ShowPage();
        }

        private void PreviousPage()
        {
            if (currentPage > 0)
            {
                currentPage--;
                ShowPage();
            }
        }

        private void NextPage()
        {
            if (currentPage < pages.Count - 1)
            {
                currentPage++;
                ShowPage();
            }
            else
            {
                Manager.Get<StateMachineManager>().PopState();
            }
        }

        private void ShowPage()
        {
            connector.leftButton.gameObject.SetActive(currentPage > 0);
            if (currentPage >= pages.Count)
            {
                return;
            }
            Page page = pages[currentPage];
            connector.image.sprite = page.image;
            connector.text.text = Manager.Get<TranslationsManager>().GetText(page.textKey, page.defaultText);
        }
    }
}
