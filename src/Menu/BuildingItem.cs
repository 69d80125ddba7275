/*
 * Builds one row of a building catalog for a PlaceableObject, showing its icon, owned count,
 * resource value, cost, experience reward and name. The row has build, locked and construction
 * buttons, and the code picks which of them are shown. Init caches the placeable, sets the images,
 * calls Refresh and wires the build and finish-build callbacks. Refresh recomputes the texts and
 * chooses the button state from the construction timer in TimerManager, the owned limit, and, when
 * buildingsByLevel is on, the player's level from ExperienceManager. Refresh reads the cached
 * placeable, so it must run after Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;
using Structure;
using Structure.WorldRepresentations;

namespace Menu
{
    public class BuildingItem : MonoBehaviour 
{
    #region PublicFields

    public Image placeableGraphic;

    public Image resourceIcon;

    public Button button;

    public Text numberOfItems;

    public Text resourceValueText;

    public Text costText;

    public Text expValueText;

    public Text timerText;

    public Text placeableNameText;

    public Text levelRequiredText;

    public GameObject levelRequiredObject;

    public GameObject timerObject;

    public GameObject buildButton;

    public GameObject lockedButton;

    public GameObject constructionButton;

    #endregion

    #region PrivateFields

    private PlaceableObject placeable;

    #endregion

    #region PublicMethods

    public void Init(PlaceableObject placeable, System.Action<PlaceableObject> buildAction, System.Action<PlaceableObject> finishBuildAction)
    {
        this.placeable = placeable;

        this.placeableGraphic.sprite = placeable.GetCurrentWorldRep().GetIcon();

        this.placeableGraphic.type = Image.Type.Simple;

        this.placeableGraphic.preserveAspect = true;

        // resourceType may be null; resourceIcon then keeps the sprite it already had.
        if(placeable.resourceType != null)
        {
            this.resourceIcon.sprite = placeable.resourceType.resourceIcon;
        }

        this.resourceIcon.type = Image.Type.Simple;

        this.resourceIcon.preserveAspect = true;

        // Refresh runs before the level check below, so a level lock in Init overrides Refresh's
        // button choice and also reveals the experience text, which Refresh leaves alone in that
        // case.
        Refresh();

        // Passing true lets GetComponentInChildren find the Button even while its object is
        // inactive, which it can be after Refresh.
        this.buildButton.GetComponentInChildren<Button>(true).onClick.AddListener(delegate () {
            buildAction.Invoke(placeable);
        });

        this.constructionButton.GetComponentInChildren<Button>(true).onClick.AddListener(delegate () {
            finishBuildAction.Invoke(placeable);
        });

        WorldRepresentation worldRep = placeable.GetCurrentWorldRep();

        if(worldRep != null)
        {
            placeableNameText.text = placeable.GetCurrentWorldRep().GetTranslatedName();
        }

        this.levelRequiredObject.SetActive(false);

        // The level text is always filled, but levelRequiredObject stays hidden unless the level
        // lock below applies.
        this.levelRequiredText.text = "LVL " + placeable.levelRequired;

        this.expValueText.gameObject.SetActive(false);

        if (Manager.Contains<ExperienceManager>())
        {
            if (Manager.Get<ExperienceManager>().buildingsByLevel)
            {
                if ((Manager.Get<ExperienceManager>().level < placeable.levelRequired))
                {
                    this.buildButton.SetActive(false);

                    this.lockedButton.SetActive(true);

                    this.constructionButton.SetActive(false);

                    this.levelRequiredObject.SetActive(true);

                    this.expValueText.gameObject.SetActive(true);
                }
            }
        }
    }

    public void Refresh()
    {
        this.buildButton.SetActive(true);

        this.lockedButton.SetActive(false);

        this.constructionButton.SetActive(false);

        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

        // Time left on this placeable's construction timer; a value above zero selects the
        // construction state further down.
        float timer = Manager.Get<TimerManager>().GetTimeLeft(placeable.GetTimerKey());

        stringBuilder.Append(placeable.currentOwned);

        // A negative maxPossibleNumber means no limit, so only the owned count is shown. For
        // example, 2 owned with a limit of 5 gives "2/5", and with a limit of -1 gives "2".
        if (placeable.maxPossibleNumber >= 0)
        {
            stringBuilder.Append("/");

            stringBuilder.Append(placeable.maxPossibleNumber);
        }

        numberOfItems.text = stringBuilder.ToString();

        // The builder is cleared and reused for each text.
        stringBuilder.Remove(0, stringBuilder.Length);

        stringBuilder.Append(placeable.resourceValue);

        resourceValueText.text = stringBuilder.ToString();

        stringBuilder.Remove(0, stringBuilder.Length);

        stringBuilder.Append(placeable.softCurrencyCost);

        costText.text = stringBuilder.ToString();

        timerObject.SetActive(false);

        timerText.gameObject.SetActive(false);

        stringBuilder.Remove(0, stringBuilder.Length);

        // The experience text starts with a line break, so it reads " EXP", a new line, then "+"
        // and the reward amount.
        stringBuilder.Append(" EXP\n +");

        stringBuilder.Append(placeable.expForBuilding);

        expValueText.text = stringBuilder.ToString();

        // States apply in priority order. A running timer shows the construction button; otherwise
        // reaching the limit hides all three buttons. The level check after this can still replace
        // either state with the locked button.
        if (timer > 0)
        {
            this.buildButton.SetActive(false);

            this.lockedButton.SetActive(false);

            this.constructionButton.SetActive(true);

            TimeSpan time = TimeSpanExtensions.SecondsToTimeSpan((int)timer);

            expValueText.gameObject.SetActive(false);

            timerObject.SetActive(true);

            timerText.gameObject.SetActive(true);

            timerText.text = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);

            // The "buildingskip" ad reward value is divided by 60 and truncated, so 900 becomes 15
            // and 959 also becomes 15.
            int skipMinutes =(int)(Manager.Get<ModelManager>().adRewardsSettings.GetConfigForName("buildingskip").value /60f);

            constructionButton.GetComponentInChildren<Text>().text = string.Format(Manager.Get<TranslationsManager>().GetText("building.finish", "Skip {0} Minutes"), skipMinutes);
        }
        else if(placeable.currentOwned == placeable.maxPossibleNumber)
        {
            this.buildButton.SetActive(false);

            this.lockedButton.SetActive(false);

            this.constructionButton.SetActive(false);
        }

        if (Manager.Contains<ExperienceManager>())
        {
            if(Manager.Get<ExperienceManager>().buildingsByLevel)
            {
                if ((Manager.Get<ExperienceManager>().level < placeable.levelRequired))
                {
                    this.buildButton.SetActive(false);

                    this.lockedButton.SetActive(true);

                    this.constructionButton.SetActive(false);

                    this.levelRequiredObject.SetActive(true);
                }
            }
        }

        // The row's main button is clickable only with no limit or while below it; for example, 5
        // owned of 5 disables it.
        button.interactable = placeable.maxPossibleNumber < 0 || placeable.currentOwned < placeable.maxPossibleNumber;
    }

    #endregion
}
}
