/*
 * Watches which biome lies under a followed transform and raises BiomChanged whenever it differs
 * from the last one stored. Each check turns the position into a data position through
 * WorldSupervisor, reads the sector keeper's color there and maps it to a PixelType. Init must be
 * called before polling starts. It also makes this object the followed transform and resets the
 * biome to UNASSIGNED. WorldPositionToBiom does the same lookup on demand through the supervisor's
 * sector keeper.
 */
using System;
using UnityEngine;
using WorldGenerator;

public class BiomChecker : MonoBehaviour
{
    public class BiomChangedArgs: EventArgs
    {
        public PixelColorsProvider.PixelType currentBiom;

        public BiomChangedArgs(PixelColorsProvider.PixelType biom)
        {
            currentBiom = biom;
        }
    }

    SectorKeeper sectorKeeper;
    Transform followedTransform;
    /// <summary>
    /// Minimum seconds of unscaled time between checks. With 0.01 there are up to about 100 checks
    /// a second, and never more than one per frame.
    /// </summary>
    public float refreshRate = 0.01f;
    float lastCheck;

    PixelColorsProvider.PixelType currentBiom;

    public event EventHandler<BiomChangedArgs> BiomChanged;

    public void Init(SectorKeeper sectorKeeper)
    {
        this.sectorKeeper = sectorKeeper;
        followedTransform = transform;
        // Announces UNASSIGNED so listeners reset, and the first real biome found then differs
        // from it and fires an event.
        OnBiomChange(PixelColorsProvider.PixelType.UNASSIGNED);
    }

    public static PixelColorsProvider.PixelType WorldPositionToBiom(Vector3 position)
    {
        Vector2i dataPos = WorldSupervisor.instance.GetDataPosition(position);
        PixelColorsProvider.PixelType biom = PixelColorsProvider.ColorToPixelType(WorldSupervisor.instance.sectorKeeper.GetColor(dataPos, 0));
        return biom;
    }

    public void SetFollower(Transform transform)
    {
        followedTransform = transform;
    }

    private void Update()
    {
        // Stays idle until Init supplies a sector keeper.
        if (sectorKeeper == null || followedTransform == null)
        {
            return;
        }

        // Unscaled time keeps the checks running while the game is paused.
        if (Time.unscaledTime - lastCheck > refreshRate)
        {
            lastCheck = Time.unscaledTime;
            Vector2i dataPos = WorldSupervisor.instance.GetDataPosition(followedTransform.position);
            PixelColorsProvider.PixelType b = PixelColorsProvider.ColorToPixelType(sectorKeeper.GetColor(dataPos, 0));
            if (currentBiom != b)
            {
                OnBiomChange(b);
            }
        }

    }

    public void OnBiomChange(PixelColorsProvider.PixelType biom)
    {
        currentBiom = biom;
        // Stores the biome even when nothing is subscribed, because later checks compare against
        // it.
        if (BiomChanged != null)
        {
            BiomChanged(this, new BiomChangedArgs(biom));
        }
    }
}
