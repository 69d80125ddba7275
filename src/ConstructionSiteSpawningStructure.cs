/*
 * Builds the look of a construction site sized to the building it will become. SetSize reads the
 * size of the spawned placeable's world representation. It sizes the collider, ground, corner
 * posts, a closed tape loop and the particle area to that size, then calls SpawnDecorations.
 * SpawnDecorations always includes the warning sign. It adds numberOfDecorations random picks and
 * lets RectRandomizer lay out their footprints. Each placed piece is then dropped onto the terrain
 * below it and tilted to match the slope.
 */
using Common.Utils;
using System.Collections.Generic;
using UnityEngine;

public class ConstructionSiteSpawningStructure : SpawningStructure
{
    public int numberOfDecorations = 3;
    public GameObject groundObject;
    public ParticleSystem particles;
    public List<GameObject> possibleDecorations;

    public GameObject cornerObject;
    public GameObject warningSignObject;
    public LineRenderer tapeRenderer;
    public override void SetSize()
    {
        Vector3 boxSize = runtimeData.spawnedPlaceable.GetCurrentWorldRep().GetSize();
        // The collider size is the base for every later measurement, so the ground, corners, tape
        // and particles all match the placeable's footprint.
        BoxCollider col = gameObject.GetOrAddComponent<BoxCollider>();
        col.size = boxSize;
        groundObject.transform.localScale = col.size;

        // The four corners run around the perimeter in order at local height zero. For a 4 by 6
        // footprint they are (-2,0,3), (-2,0,-3), (2,0,-3) and (2,0,3).
        List<Vector3> corners = new List<Vector3> { new Vector3(-col.size.x / 2, 0, col.size.z / 2),
            new Vector3(-col.size.x / 2, 0, -col.size.z / 2),
            new Vector3(col.size.x / 2, 0, -col.size.z / 2),
            new Vector3(col.size.x / 2, 0, col.size.z / 2) };

        // Half the post's rendered height, so the tape runs at the middle of each post.
        float yOffset = RenderersBounds.MaximumBounds(cornerObject).size.y / 2;
        for (int i = 0; i < corners.Count; i++)
        {
            GameObject corner = Instantiate(cornerObject, transform);
            corner.transform.localPosition = corners[i];
            tapeRenderer.SetPosition(i, corners[i] + Vector3.up * yOffset);
        }
        // A fifth point copies the first to close the tape loop. The line renderer therefore needs
        // at least five positions.
        tapeRenderer.SetPosition(corners.Count, tapeRenderer.GetPosition(0));
        ParticleSystem.ShapeModule shape = particles.shape;
        shape.box = new Vector3(col.size.x, col.size.z, 1);
        particles.emissionRate = col.size.BiggestAxis();
        SpawnDecorations(col.size);
    }

    void SpawnDecorations(Vector3 boxSize)
    {
        // The placement area starts at the local origin and spans half the box on each axis. For a
        // 4 by 6 box it is 2 by 3.
        Rect areaToPlaceIn = new Rect(0, 0, boxSize.x / 2, boxSize.z / 2);
        List<IndexedRect> objectRects = new List<IndexedRect>();
        List<GameObject> decorsToPlace = new List<GameObject>();
        decorsToPlace.Add(warningSignObject);

        Vector3 warnSize = RenderersBounds.MaximumBounds(warningSignObject).size;
        // The warning sign is always index 0, and its footprint is doubled to give it extra
        // clearance.
        objectRects.Add(new IndexedRect(0, new Rect(0, 0, warnSize.x * 2, warnSize.z * 2)));
        for (int i = 1; i <= numberOfDecorations; i++)
        {
            GameObject decoration = possibleDecorations.GetRandomItem();
            int numTries = 3;
            int j = 0;
            // Rerolls at most three times to avoid a prefab that is already chosen. After that a
            // duplicate is kept, so the decoration count stays fixed.
            while (decorsToPlace.Contains(decoration) && j < numTries)
            {
                decoration = possibleDecorations.GetRandomItem();
                j++;
            }
            decorsToPlace.Add(decoration);
            Vector3 decorationSize = RenderersBounds.MaximumBounds(decoration).size;
            // Each index i matches the decoration's position in decorsToPlace, since both lists
            // grow in the same order. The 1.1 factor leaves a 10% margin around each footprint.
            objectRects.Add(new IndexedRect(i, new Rect(0, 0, decorationSize.x * 1.1f, decorationSize.z * 1.1f)));
        }
        {
            List<IndexedRect> placedRects = RectRandomizer.RandomizeRectPositions(areaToPlaceIn, objectRects);
            foreach (IndexedRect obj in placedRects)
            {
                // Rects flagged toRemove are not spawned.
                if (!obj.toRemove)
                {
                    GameObject realObj = Instantiate(decorsToPlace[obj.index], transform);
                    // The rect's 2D position maps to local x and z.
                    realObj.transform.localPosition = new Vector3(obj.rect.position.x, 0, obj.rect.position.y);
                    RaycastHit hit;
                    // The ray starts boxSize.y above the piece and spans twice that height
                    // downward. With a height of 3 it searches from 3 above to 3 below. On a miss
                    // the piece stays at local height zero with its prefab rotation.
                    if (Physics.Raycast(realObj.transform.position + Vector3.up * boxSize.y, Vector3.down, out hit, boxSize.y * 2,
                        LayerConst.GetTerrainLayerMask()))
                    {
                        realObj.transform.position = new Vector3(realObj.transform.position.x, hit.point.y, realObj.transform.position.z);
                        // Rotates the piece's current up direction onto the terrain normal while
                        // keeping its existing heading.
                        realObj.transform.rotation = Quaternion.FromToRotation(realObj.transform.up, hit.normal) * realObj.transform.rotation;
                    }
                }
            }
        }
    }
}
