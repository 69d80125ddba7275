// A mob the player can tame by petting it: each Tame raises petLevel by tamePerPet until it reaches
// 1, and from then on the mob is tamed (it may follow and carry the player). The indicator above it
// shows how far the taming has come while the player is near.
using Common.Managers;
using Mobs;
using UnityEngine;

public class Pettable : MonoBehaviour
{
    public const float TAMED_LEVEL = 1f;

    public float petLevel;
    public float tamePerPet = 0.2f;
    public GameObject tamedIndicator;
    // Scaled along x by the taming progress.
    public Transform levelFill;

    public bool isTamed
    {
        get
        {
            return petLevel >= TAMED_LEVEL;
        }
    }

    public void Tame()
    {
        bool wasTamed = isTamed;
        petLevel = Mathf.Min(TAMED_LEVEL, petLevel + tamePerPet);
        RefreshIndicator();
        if (!wasTamed && isTamed)
            KeepAsPet();
    }

    // A tamed mob is a pet: its chunk no longer places it, and STPetModule keeps it from now on, as
    // it keeps a pet it spawns again.
    private void KeepAsPet()
    {
        Mob mob = GetComponent<Mob>();
        if (mob != null && mob.mobGenerator != null)
            mob.mobGenerator.ForgetMob(mob);
        if (!Manager.Contains<SaveTransformManager>())
            return;
        SaveTransform st = gameObject.AddComponent<SaveTransform>();
        st.PrefabName = name.Replace("(Clone)", string.Empty);
        st.module = Manager.Get<SaveTransformManager>().GetModuleOfType(typeof(STPetModule));
        st.Register();
    }

    public void ShowTamedIndicator()
    {
        if (tamedIndicator != null)
            tamedIndicator.SetActive(true);
        RefreshIndicator();
    }

    public void HideTamedIndicator()
    {
        if (tamedIndicator != null)
            tamedIndicator.SetActive(false);
    }

    private void RefreshIndicator()
    {
        if (levelFill != null)
            levelFill.localScale = new Vector3(petLevel / TAMED_LEVEL, levelFill.localScale.y, levelFill.localScale.z);
    }
}
