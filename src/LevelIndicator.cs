/*
 * Every frame, writes the player's level, soft currency and experience slider from
 * ExperienceManager and SoftCurrencyManager.
 */
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

public class LevelIndicator : MonoBehaviour
{
    public Text levelText;
    public Image playerAvatar;
    public Slider levelSlider;
    public Image currencyIcon;
    public Text currencyText;

    ExperienceManager expManager;
    // Start is called before the first frame update
    void Start()
    {
        expManager = Manager.Get<ExperienceManager>();
    }

    // Update is called once per frame
    void Update()
    {

        levelText.text = "LVL " + expManager.level;
        currencyText.text = "" + Manager.Get<SoftCurrencyManager>().softCurrency;
        levelSlider.minValue = 0;
        levelSlider.maxValue= expManager.experienceNeededToNextLevel;
        // Slider value is the needed amount minus currentExperience; for example, 100 needed and
        // 30 current shows 70.
        levelSlider.value = levelSlider.maxValue - expManager.currentExperience;
    }
}
