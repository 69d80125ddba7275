/*
 * Extends the chunk save module for creatures. On save it stores the place position, offset and
 * biome taken from the mob's runtime data. On spawn it rebuilds that data and registers the
 * creature with its saved chunk before initializing it.
 */
using UnityEngine;
using Mobs;
using Common.Model;

public class STMobModule : STModule
{
	public const string MOB_X_POS = "MobXPos";
	public const string MOB_Y_POS = "MobYPos";

	public const string MOB_X_OFFSET = "MobXOffset";
	public const string MOB_Y_OFFSET = "MobYOffset";
	public const string MOB_Z_OFFSET = "MobZOffset";

	public const string MOB_BIOM = "MobBiom";

	public override Settings Save(AbstractSaveTransform controller)
	{
		Settings settings = base.Save(controller);
		Mob mob = controller.GetComponent<Mob>();
		// Objects without a Mob component are saved with the base data only.
		if(mob)
		{
			settings.SetFloat(MOB_X_POS, mob.runtimeData.placePosition.x);
			settings.SetFloat(MOB_Y_POS, mob.runtimeData.placePosition.y);

			settings.SetFloat(MOB_X_OFFSET, mob.runtimeData.positionOffset.x);
			settings.SetFloat(MOB_Y_OFFSET, mob.runtimeData.positionOffset.y);
			settings.SetFloat(MOB_Z_OFFSET, mob.runtimeData.positionOffset.z);

			settings.SetInt(MOB_BIOM, (int) mob.runtimeData.biom);
		}

		return settings;
	}

	/// <summary>
	/// Returns null when no prefab is registered under the saved name, so callers must handle a
	/// missing object.
	/// </summary>
	public override GameObject Spawn(Settings settings)
	{
		if(!stManager.ContainsPrefabFor(GetName(settings)))
		{
			Debug.LogError(string.Format("!!Add prefab: with name: {0} to engine !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!", GetName(settings)));
			return null;
		}
		GameObject prefab = stManager.GetPrefab(GetName(settings));

		GameObject go = Instantiate(prefab);

		TransformData transformData = GetTransform(settings);

		go.transform.localScale = transformData.scale;
		go.transform.rotation = transformData.rotation;
		go.transform.position = transformData.position;

		// Passing true keeps the world position just set, not the local one.
		go.transform.SetParent(transformsParent, true);

		// Queued for the manager's chunk check; mobs are also activated directly below.
		stManager.EnqueueToActivate(go);

		IVector3Index chunkIndex = GetIndex(settings);

		Mob mob = go.GetComponent<Mob>();
		if(mob)
		{
			// Only X and Y are stored for the place position.
			Vector2 placePosition = new Vector2(settings.GetFloat(MOB_X_POS), settings.GetFloat(MOB_Y_POS));
			Vector3 positionOffset = new Vector3(settings.GetFloat(MOB_X_OFFSET), settings.GetFloat(MOB_Y_OFFSET), settings.GetFloat(MOB_Z_OFFSET));

			// The stored biome int is cast back to PixelType, and the fourth argument is always 0
			// on restore.
			mob.runtimeData = new MobInstanceData(GetName(settings), placePosition, positionOffset, 0, (WorldGenerator.PixelColorsProvider.PixelType) settings.GetInt(MOB_BIOM));

			// Uses the chunk index saved in settings, not the spawn position, so that chunk must
			// already be in chunkIndexToChunk.
			Chunk chunk = WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[(ChunkIndex) chunkIndex];
			chunk.mobGenerator.RegisterMobToChunk(go);

			go.SetActive(true);

			// Initialized after activation, using the chunk's current LOD.
			mob.Init(mob.runtimeData, chunk.currentLodNumber, (ChunkIndex) chunkIndex);
		}

		return go;
	}
}
