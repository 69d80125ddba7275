/*
 * Save transform whose chunk is worked out from its current position, and which registers itself
 * with its module.
 */
using UnityEngine;

using Common.Model;

public class SaveTransform : AbstractSaveTransform 
{
	public override IVector3Index chunkIndex
	{
		get
		{
			// Computed on every read, so a moved object reports its new chunk.
			return ChunkIndex.GetFromPosition(transform.position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk);
		}
	}

    public void Register()
    {
        module.Register(this);
    }

    public void Unregister()
    {
        module.Unregister(this);
    }
}
