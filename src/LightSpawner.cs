/*
 * On Awake, spawns the light prefab as a child at lightLocalPosition. When WorldSupervisor exists,
 * every renderer gets this component's material, or the world config's light material if none is
 * set.
 */
using UnityEngine;

public class LightSpawner : MonoBehaviour
{
    public GameObject lightPrefab;

    public Vector3 lightLocalPosition;

    public Material material;

    void Awake()
    {
        GameObject goLight = Instantiate(lightPrefab);
        Renderer[] renderers = goLight.GetComponentsInChildren<Renderer>();
        foreach(Renderer renderer in renderers)
        {
            if(WorldSupervisor.instance != null)
            {
                renderer.material = material != null ? material : WorldSupervisor.instance.GetWorldConfig().lightMaterial;
            }            
        }
        goLight.transform.SetParent(transform);
        // The local position is set after parenting, so the offset is exact relative to this
        // object.
        goLight.transform.localPosition = lightLocalPosition;
        
    }
}
