/*
 * Lazily created singleton of world-scoped settings, stored as one JSON file for each world
 * through FilesLoader.
 */
using UnityEngine;

using Common.Model;

using Common.Utils;

public class WorldPlayerPrefs : Settings
{
	static WorldPlayerPrefs instance;
	public static WorldPlayerPrefs get
	{
		get
		{
			if(instance == null)
			{
				instance = new WorldPlayerPrefs();
			}

			return instance;
		}
	}

	/// <summary>
	/// Writes the whole settings set each time, so every caller of Save rewrites the full file.
	/// </summary>
	public void Save()
	{
		FilesLoader filesLoader = new FilesLoader();

		SerializableSettings serializableSets = ToSerializableSettings();
		string jsonText = JSONHelper.ToJSON(serializableSets, 0, true);

		filesLoader.SaveWorldPlayerPrefsJSONText(jsonText, false);
		Debug.Log("Saved WorldPlayerPrefs to local files: " + WorldSupervisor.directory.Trim());
	}

	/// <summary>
	/// A missing or empty file leaves the values in memory as they are.
	/// </summary>
	public void Load()
	{
		FilesLoader filesLoader = new FilesLoader();
		string jsonText = filesLoader.LoadWorldPlayerPrefsJSONText();

		if(string.IsNullOrEmpty(jsonText))
			return;
		Deserialize(jsonText);
	}

	void Deserialize(string jsonText)
	{
		SerializableSettings serializableSettings = JSONHelper.Deserialize<SerializableSettings>(jsonText);
		if(serializableSettings != null)
		{
			// Loaded values are added to this same instance, so the cached reference held by get
			// stays valid.
			AppendSettingsFrom(Settings.FromSerializableSettings(serializableSettings));
		}
		else
		{
			Debug.LogError("Could not load WorldPlayerPrefs from file.");
		}
	}
}
