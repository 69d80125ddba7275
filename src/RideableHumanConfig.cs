/*
 * Asset that holds a local position and rotation for each bone of the human rig, used by Rideable
 * as the riding pose and matched to bones by name. Bake captures the pose from a posed player
 * graphic. It records every transform under the named root, the root included, in hierarchy order.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Data/RideableConfig", order = 1)]
public class RideableHumanConfig : ScriptableObject {

    public RideableBodyPart[] bodyparts;

    public void Bake(PlayerGraphic graphic, string rootTransformName = "Human_root")
    {
        var rootTransform = graphic.gameObject.GetComponentsInChildren<Transform>().First(x => x.name.Equals(rootTransformName));
        var children = rootTransform.GetComponentsInChildren<Transform>();

        // Baking replaces the whole array, so entries edited by hand are lost.
        bodyparts = new RideableBodyPart[children.Length];

        for(int i = 0; i < children.Length; i++)
        {
            var part = new RideableBodyPart();
            part.transformName = children[i].name;
            part.rotationOnRide = children[i].localRotation;
            part.positionOnRide = children[i].localPosition;

            bodyparts[i] = part;
        }
    }


}

/// <summary>
/// One bone's name and local pose. It is serializable so Unity can store arrays of it on the config
/// asset and on Rideable.
/// </summary>
[System.Serializable]
public class RideableBodyPart
{
    public string transformName;
    public Quaternion rotationOnRide;
    public Vector3 positionOnRide;
}
