/*
 * Keeps creature data per map chunk in memory, marking a chunk dirty whenever its list is
 * replaced, and builds per-world file paths under the app's persistent data folder, one JSON file
 * per chunk index.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Mobs
{
    public class MobDataKeeper
    {
        private Dictionary<ChunkIndex, List<MobInstanceData>> _loadedData;
        private Dictionary<ChunkIndex, bool> dirty;

        public MobDataKeeper()
        {
            _loadedData = new Dictionary<ChunkIndex, List<MobInstanceData>>();
            dirty = new Dictionary<ChunkIndex, bool>();
        }

        /// <summary>
        /// A chunk with no data yields a fresh empty list that is not stored, so adding to it
        /// changes nothing kept here.
        /// </summary>
        private List<MobInstanceData> GetIndexMobs(ChunkIndex chunkIndex)
        {
            if(_loadedData.ContainsKey(chunkIndex))
                return _loadedData[chunkIndex];
            return new List<MobInstanceData>();
        }

        /// <summary>
        /// With append, the chunk's current mobs are added to the end of the caller's list, which
        /// is then stored as the chunk's list itself; without it, the old list is replaced.
        /// </summary>
        private void SetIndexMobs(List<MobInstanceData> mobs,ChunkIndex index, bool append = false)
        {
            if (append)
            {
                mobs.AddRange(LoadMobsForIndex(index));
            }

            dirty[index] = true;
            _loadedData[index] = mobs;
        }

        public void SaveMobsForIndex(List<MobInstanceData> mobs, ChunkIndex index, bool append = false)
        {
            SetIndexMobs(mobs, index, append);
            SaveToFile();
        }
        
        public List<MobInstanceData> LoadMobsForIndex(ChunkIndex index)
        {
            return GetIndexMobs(index);
        }
        
        public string GetMobsFolder()
        {
            return $"{Application.persistentDataPath}/Mobs";
        }

        private void CheckAndCreateFolder()
        {
            if (!Directory.Exists(GetMobsFolder()))
            {
                Directory.CreateDirectory(GetMobsFolder());
            }
        }
        
        public string GetFilePath(ChunkIndex index)
        {
            return $"{GetMobsFolder()}/{WorldSupervisor.instance.worldName}_mobs_{index}.json";
        }
        
        public void LoadFromFile()
        {
        }
        
        public void SaveToFile()
        {
        }
    }
}
