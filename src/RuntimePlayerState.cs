// What the HUD shows for the player: the mode, movement and camera, and the bar's level, coins
// and progress to the next level.
using Common.Managers;
using Menu;
using PlayerMovement;

public class RuntimePlayerState
{
    public PlayerMode playerMode;
    public MovementMode moveMode;
    public CameraType cameraType;

    public static RuntimePlayerBar GetBarInfo()
    {
        RuntimePlayerBar bar = new RuntimePlayerBar();
        if (Manager.Contains<ExperienceManager>())
        {
            ExperienceManager experience = Manager.Get<ExperienceManager>();
            bar.level = experience.level;
            bar.levelProgress = experience.experienceNeededToNextLevel > 0 ? (float)experience.currentExperience / experience.experienceNeededToNextLevel : 0f;
        }
        if (Manager.Contains<SoftCurrencyManager>())
        {
            bar.coins = Manager.Get<SoftCurrencyManager>().softCurrency;
        }
        return bar;
    }
}

public class RuntimePlayerBar
{
    public float levelProgress;
    public int coins;
    public int level;
}
