/*
 * Extends the mob save module for pets. On save it adds the pet level and the skin index of a
 * child PlayerGraphic. On spawn it restores both and attaches a new SaveTransform that points back
 * to this module, so the pet is saved again later.
 */
using UnityEngine;
using Common.Model;
using Common.Managers;

[CreateAssetMenu(fileName = "STPetModule", menuName = "SaveTransformsModule/STPetModule")]
public class STPetModule : STMobModule
{
	public const string PET_LEVEL_KEY = "PetLevel";
	public const string PET_HUMAN_SKIN_KEY = "PetHumanSkinIndex";

	public override Settings Save(AbstractSaveTransform controller)
	{
		Settings settings = base.Save(controller);

		Pettable pettable = controller.GetComponent<Pettable>();

		if(pettable)
		{
			settings.SetFloat(PET_LEVEL_KEY, pettable.petLevel);
		}

		PlayerGraphic playerGraphic = controller.GetComponentInChildren<PlayerGraphic>();

		if(playerGraphic)
		{
			settings.SetInt(PET_HUMAN_SKIN_KEY, playerGraphic.skinIndex);
		}

		return settings;
	}

	public override GameObject Spawn(Settings settings)
	{
		GameObject gameObject = base.Spawn(settings);
		if(gameObject == null)
		{
			return null;
		}

		Pettable pet = gameObject.GetComponent<Pettable>();

		if(pet)
		{
			// Pets saved without a level come back at level 1.
			pet.petLevel = settings.GetFloat(PET_LEVEL_KEY, 1);
		}

		PlayerGraphic playerGraphic = gameObject.GetComponentInChildren<PlayerGraphic>();
		if(playerGraphic)
		{
			playerGraphic.SetSkin(settings.GetInt(PET_HUMAN_SKIN_KEY));
		}


		//Adding new save transform component to gameobject
		SaveTransform st = gameObject.AddComponent<SaveTransform>();
		// Instantiate adds "(Clone)" to the name, so "Dog(Clone)" is stored as prefab "Dog".
		st.PrefabName = gameObject.name.Replace("(Clone)", string.Empty);
		
		if(Manager.Contains<SaveTransformManager>())
		{
			// GetModuleOfType matches the exact type, so this finds the STPetModule instance and
			// not its mob base.
			st.module = Manager.Get<SaveTransformManager>().GetModuleOfType(typeof(STPetModule));
		}

		return gameObject;
	}
}
