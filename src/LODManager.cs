/*
 * Switches a structure's detail level by its distance from the main camera, re-evaluated only when
 * that distance has moved more than checkStep since the last evaluation; LodLevels holds the
 * thresholds.
 */
using UnityEngine;

public class BasicStructureLod : MonoBehaviour{
    public LodLevels lods;
    public float checkStep;
    private float lastCheck;
    private Transform mainCamera;
    private Transform structure;
    private BasicStructure basicStructure;
    public float currentDistance;
 
    void Start()
    {
        mainCamera = Camera.main.transform;
        structure = this.transform;
        basicStructure = this.GetComponent<BasicStructure>();
    }
 
    void Update()
    {
        if (mainCamera == null || structure == null || basicStructure == null)
            return;

        currentDistance = Vector3.Distance(structure.position, mainCamera.position);
        if(Mathf.Abs(lastCheck - currentDistance) <= checkStep)
        {
            return;
        }

        lastCheck = currentDistance;
        // Picks the first threshold above the distance, so thresholds must ascend: with [20, 50,
        // 100] a distance of 35 loads level 1; beyond 100 nothing loads and the current level
        // stays.
        for (int i = 0; i < lods.lodDistances.Length; i++)
        {
            if (currentDistance < lods.lodDistances[i])
            {
                basicStructure.LoadLod(i);
                break;
            }
        }
    }
}
 
[CreateAssetMenu(fileName = "LodLevels", menuName = "World/Lods", order = 1)]
public class LodLevels : ScriptableObject
{
    public float[] lodDistances;
}
