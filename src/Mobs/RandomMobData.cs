/*
 * Places randomly chosen mobs on a chunk the first time it is requested, and otherwise returns the
 * saved ones. GetOrCreateMobsForData loads the chunk's list from the data keeper. If that list is
 * empty, RandomizeMobs fills it with mobs picked per biome pixel, and GroupMobs then pulls some of
 * each kind into herds. The list is saved back to the keeper on every call, whether it was loaded
 * or generated. randMin and randMax bound how many placement attempts are made, and these two
 * fields are shared with no other state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Common.Utils;
using WorldGenerator;

using UnityEngine;
using FMP;
using Mobs;

namespace Mobs
{
    public class RandomMobData : MobDataProvider
    {
        public int randMin;
        public int randMax;

        public override void Init(MobDataKeeper dataKeeper, MobsSupervisor supervisor)
        {
            base.Init(dataKeeper, supervisor);
        }

        public override List<MobInstanceData> GetOrCreateMobsForData(ChunkIndex index, Color[,] biomData, int sizeReal)
        {
            List<MobInstanceData> mobs = GetMobsForIndex(index);

            // Generation runs only when the keeper returned no mobs, so a chunk that already has
            // saved mobs keeps them unchanged.
            if (mobs == null || mobs.Count == 0)
            {
                Dictionary<string, int> countDictionary = RandomizeMobs(mobs, biomData, sizeReal);
                GroupMobs(mobs, countDictionary, sizeReal);
            }

            //Save the generated information.
            dataKeeper.SaveMobsForIndex(mobs, index, false);


            return mobs;
        }

        public override List<MobInstanceData> GetMobsForIndex(ChunkIndex index)
        {
            return dataKeeper.LoadMobsForIndex(index);
        }

        private Dictionary<string, int> RandomizeMobs(List<MobInstanceData> list, Color[,] biomData, int sizeReal)
        {
            // Maps chunk-space positions onto the biome texture; with a 128-wide texture and
            // sizeReal 256 the ratio is 0.5, so position (100.4, 30) samples pixel (50, 15) after
            // rounding.
            float conversionRatio = biomData.GetLength(0) / (float)sizeReal;
            // Unity's integer Range excludes the max, so the attempt count is randMin to randMax -
            // 1, and skipped attempts are not retried.
            int randMobCount = UnityEngine.Random.Range(randMin, randMax);
            Dictionary<string, int> countDictionary = new Dictionary<string, int>();

            for (int i = 0; i < randMobCount; i++)
            {
                Vector2 randomPos = new Vector2(UnityEngine.Random.Range(0f, sizeReal - 2), UnityEngine.Random.Range(0f, sizeReal - 2));
                Vector2i posInTexture = Vector2i.RoundVec2(randomPos * conversionRatio);
                // Both indices are clamped to the texture's first dimension so that rounding up at
                // the far edge stays inside the array.
                PixelColorsProvider.PixelType type = PixelColorsProvider.ColorToPixelType(biomData[Mathf.Min(biomData.GetLength(0) - 1, posInTexture.x), Mathf.Min(biomData.GetLength(0) - 1, posInTexture.y)]);
                MobInfo randInfo = supervisor.GetRandomMob(type);
                if (randInfo == null)
                    continue;

                // Once a kind reaches its limitPerChunk, later picks of that kind are dropped, so
                // the final count can be below the attempt count.
                if (countDictionary.ContainsKey(randInfo.mobName) && countDictionary[randInfo.mobName] >= randInfo.limitPerChunk)
                    continue;
                else
                {
                    list.Add(new MobInstanceData(randInfo.mobName, randomPos, Vector3.zero, 0.0f, type));
                    countDictionary.AddToValueOrCreate(randInfo.mobName, 1);
                }
            }

            return countDictionary;
        }

        private void GroupMobs(List<MobInstanceData> list, Dictionary<string, int> countDictionary, int sizeReal)
        {
            foreach (string mobName in countDictionary.Keys)
            {
                MobInfo info = supervisor.GetInfoByName(mobName);
                // Only kinds with at least minimalGroupSize instances can herd, and even then only
                // with probability groupingProbability.
                if (countDictionary[mobName] >= info.minimalGroupSize)
                {
                    float rand = UnityEngine.Random.Range(0f, 1f);
                    if (info.groupingProbability >= rand)//group them!
                    {
                        // Matches on the MobInfo returned by ProvideInfo being equal to the one
                        // looked up by name; one random instance stays put as the herd centre and
                        // the rest are moved around it.
                        List<MobInstanceData> toGroup = list.FindAll(x => x.ProvideInfo() == info);
                        MobInstanceData herdCenter = toGroup.GetRandomItem();
                        toGroup.Remove(herdCenter);
                        Bounds mobBounds = Common.Utils.RenderersBounds.MaximumBounds(herdCenter.ProvideInfo().prefab);
                        List<Vector2> positions = GetHerdPositions(herdCenter.placePosition, toGroup.Count, mobBounds.size, sizeReal);
                        for (int i = 0; i < toGroup.Count; i++)
                        {
                            toGroup[i].placePosition = positions[i];
                        }
                    }
                }
            }
        }

        private List<Vector2> GetHerdPositions(Vector2 herdCenter, int herdSize, Vector3 boundsSize, int sizeReal)
        {
            List<Vector2> herdPositions = new List<Vector2>(herdSize);

            // Spacing comes from the prefab's largest bounds axis, plus a random 0.2 to 0.5
            // margin, so herd members are placed at least one body size apart on each axis.
            float minDist = boundsSize.BiggestAxis();
            Vector2 basePos = herdCenter;
            for (int i = 0; i < herdSize; i++)
            {
                float dist = UnityEngine.Random.Range(minDist + 0.2f, minDist + 0.5f);

                // Each point is offset diagonally by dist on both axes with independent signs, and
                // it is clamped to the same 0 to sizeReal - 2 range used for random placement.
                Vector2 pos = new Vector2(
                    Mathf.Clamp(basePos.x + RandomSign() * dist, 0f, sizeReal - 2),
                    Mathf.Clamp(basePos.y + RandomSign() * dist, 0f, sizeReal - 2));

                herdPositions.Add(pos);
                // The next point grows from a random point already placed, not from the centre, so
                // the herd spreads as a random chain.
                basePos = herdPositions.GetRandomItem();
            }

            return herdPositions;
        }

        private int RandomSign()
        {
            // Range(0, 100) yields 0 to 99, and 51 of those values are <= 50, so -1 comes up 51%
            // of the time.
            return UnityEngine.Random.Range(0, 100) <= 50 ? -1 : 1;
        }
    }
}
