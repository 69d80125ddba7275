/*
 * Chunk-based save module whose data is stored in WorldPlayerPrefs. Reads reload the file from
 * disk first, while writes stay in memory until WorldPlayerPrefs is saved.
 */
using UnityEngine;
using Common.Model;

[CreateAssetMenu(fileName = "STModule", menuName = "SaveTransformsModule/STModule")]
public class STModule : AbstractSTModule
{
    protected override IVector3Index GetIndex(Settings settings)
    {
        return new ChunkIndex(settings.GetInt(INDEX_X), settings.GetInt(INDEX_Y), settings.GetInt(INDEX_Z));
    }

    protected override string GetJSON(string key)
    {
		WorldPlayerPrefs.get.Load();

		if(WorldPlayerPrefs.get.HasString(key))
			return WorldPlayerPrefs.get.GetString(key);

		// A missing key gives null rather than an empty string.
		return null;
    }

    protected override void SaveJSON(string key, string json)
    {
        WorldPlayerPrefs.get.SetString(key, json);
    }
}
