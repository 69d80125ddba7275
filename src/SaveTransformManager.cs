/*
 * Links the save-transform system to the game callbacks. A frequent save stores all objects,
 * gameplay start loads them, and a restart deletes them. It also activates queued objects once
 * their chunk exists.
 */
using UnityEngine;
using Common.Managers;
using Gameplay;

public class SaveTransformManager : AbstractSaveTransformManager, IGameCallbacksListener
{
    public void OnGameSavedFrequent()
    {
        SaveAll();
    }

    public void OnGameSavedInfrequent()
    {
    }

    public void OnGameplayStarted()
    {
        LoadAll();
    }

    public void OnGameplayRestarted()
    {
        DeleteAll();
    }

    public void OnGameplayFinishedWaiting()
    {
    }
    /// <summary>
    /// The index moves forward only when an entry is kept, because RemoveAt shifts the next entry
    /// into place. Entries for destroyed objects are dropped.
    /// </summary>
    protected override void TryActivate()
    {
        int i = 0;
        while (i < toActivate.Count)
        {
            if (toActivate[i] == null)
            {
                toActivate.RemoveAt(i);
                continue;
            }

            var currentIndex = ChunkIndex.GetFromPosition(toActivate[i].transform.position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk);

            var chunk = WorldSupervisor.instance.chunkCreator.TryToGetChunk(currentIndex);
            if (chunk != null)
            {
                toActivate[i].gameObject.SetActive(true);
                toActivate.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }

    /// <summary>
    /// Exact type match: asking for STMobModule does not return an STPetModule. Returns null when
    /// none matches.
    /// </summary>
    public AbstractSTModule GetModuleOfType(System.Type type)
    {
        for (int i = 0; i < modules.Length; i++)
        {
            if (modules[i].GetType().Equals(type))
            {
                return modules[i];
            }
        }

        return null;
    }

    public override void Init()
    {
        Manager.Get<GameCallbacksManager>().RegisterListener(this);
    }
}
