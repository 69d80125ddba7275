/*
 * Asset describing a resource type: name, icon and passive income multiplier.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ManagedResource", menuName = "World/Building/ManagedResource", order = 1)]
public class ManagedResource : ScriptableObject
{
    public string resourceName;

    public Sprite resourceIcon;

    public float earningPowerMultiplier = 1f;
}
