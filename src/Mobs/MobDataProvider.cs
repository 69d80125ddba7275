/*
 * Base for creature data providers: Init stores the shared data keeper and supervisor, and both
 * lookups return a new empty list unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Mobs
{
    public abstract class MobDataProvider
    {
        protected MobDataKeeper dataKeeper;
        protected MobsSupervisor supervisor;

        protected MobDataProvider()
        {
        }

        /// <summary>
        /// Must run before a subclass uses dataKeeper or supervisor, since the constructor leaves
        /// both null.
        /// </summary>
        public virtual void Init(MobDataKeeper dataKeeper, MobsSupervisor supervisor)
        {
            this.dataKeeper = dataKeeper;
            this.supervisor = supervisor;
        }

        public virtual List<MobInstanceData> GetMobsForIndex(ChunkIndex index)
        {
            return new List<MobInstanceData>();
        }
        
        public virtual List<MobInstanceData> GetOrCreateMobsForData(ChunkIndex index, Color[,] biomData, int sizeReal)
        {
            return new List<MobInstanceData>();
        }
    }
}
