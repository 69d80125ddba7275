/*
 * Draws one sector of the map as a single parent object. For each polygon it holds a group of
 * hidden outline meshes and a separate filled district mesh lowered below them. Fills are coloured
 * by ownership when chunk selling is active, otherwise by biome colour. Selection picks the
 * polygon whose centroid lies nearest a point, then reveals and raises its outline group with the
 * selected material and hides the previous one. Every other method reads the dictionaries filled
 * by DrawSectorPolygons, so that method must run first.
 */
using System.Collections.Generic;
using WorldGenerator;
using System;
using UnityEngine;
using Common.Managers;

[Serializable]
public class PolygonSectorDrawer {
    public Material selectedMaterial;
    public Material material;
    List<GameObject> lines;
    GameObject sectorParent;
    /// <summary>
    /// Maps a polygon id to the group holding its outline meshes. Selection moves and toggles this
    /// group.
    /// </summary>
    public Dictionary<int, GameObject> polygonsGameobjects;
    public Dictionary<int, SimplePolygon> polygonsData;
    /// <summary>
    /// Maps a polygon id to its filled district mesh, which RecalculateColors recolours.
    /// </summary>
    public Dictionary<int, GameObject> polygonIdToDistrict;
    public Color colorOwned;
    public Color colorNeighbourOwned;
    public Color colorNotOwned;
    public int selectedPolygon = -1;

    /// <summary>
    /// True when chunk selling is on, which switches fills from biome colours to ownership colours.
    /// </summary>
    bool canBuy {
        get {
            return Manager.Contains<SoftCurrencyManager>() && Manager.Get<SoftCurrencyManager>().chunksSold;
        }
    }
    public GameObject DrawSectorPolygons(SimpleSector sector, Vector3 position, bool removeWater) {
        // Each call starts fresh maps, so only the latest sector can be selected or recoloured.
        polygonsGameobjects = new Dictionary<int, GameObject>();
        polygonsData = new Dictionary<int, SimplePolygon>();
        polygonIdToDistrict = new Dictionary<int, GameObject>();
        sectorParent = new GameObject("SectorLinesParent");
        lines = new List<GameObject>(sector.polygons.Count);
        int counter = 0;
        sector.polygons.ForEach(polygon => {
            // When removeWater is set, ocean polygons get no outline, fill or map entry,
            // so neighbour checks and the centroid search ignore them too.
            if (removeWater && polygon.biomeID == (int)PixelColorsProvider.PixelType.OCEAN) {
                return;
            }
            polygonsGameobjects[polygon.id] = new GameObject(string.Format("Polygon_{0}", polygon.id));
            polygonsData[polygon.id] = polygon;
            polygonsGameobjects[polygon.id].transform.SetParent(sectorParent.transform);

            polygon.edges.ForEach(edge => {
                Vector2[] points = edge.GetPoints();
                GameObject edgeLine = CreateLine(points);
                edgeLine.transform.SetParent(polygonsGameobjects[polygon.id].transform);
                lines.Add(edgeLine);
            });
            counter++;
            GameObject p = PolygonCreator.CreatePolygonMesh(polygon);
            p.transform.SetParent(sectorParent.transform);
            // Fills sit 5 units below the outline groups, which stay at 0 or rise to 0.5 when
            // selected.
            p.transform.localPosition = new Vector3(0, -5, 0);


            // Add throws on a duplicate polygon id, whereas the indexer writes above overwrite.
            polygonIdToDistrict.Add(polygon.id, p);
            if (canBuy) {
                // Neighbours later in the list are not yet in polygonsData, so this first colour
                // may miss an owned neighbour. RecalculateColors corrects it once all polygons are
                // added.
                p.GetComponent<MeshRenderer>().material = CreateMaterial(polygon.isOwned, IsNeighbourOwned(polygon));
            } else {
                p.GetComponent<MeshRenderer>().material = CreateMaterial(polygon.biomeID);
            }
        });

        sectorParent.transform.position = position;
        if (canBuy) {
            RecalculateColors();
        }
        return sectorParent;
    }
    public bool IsNeighbourOwned(SimplePolygon simplePolygon) {
        // Neighbour ids missing from polygonsData, such as skipped polygons, count as not owned.
        foreach (int id in simplePolygon.neighours) {
            if (polygonsData.ContainsKey(id)) {
                if (polygonsData[id].isOwned) {
                    return true;
                }
            }
        }
        return false;
    }
    public void RecalculateColors() {
        // Uses the same priority as CreateMaterial: owned first, then neighbour of an owned
        // polygon, then the rest. For example, an unowned polygon next to an owned one gets
        // colorNeighbourOwned.
        foreach (KeyValuePair<int, GameObject> objectInfo in polygonIdToDistrict) {
            Color colorToSet;
            if (polygonsData[objectInfo.Key].isOwned) {
                colorToSet = colorOwned;
            } else if (IsNeighbourOwned(polygonsData[objectInfo.Key])) {
                colorToSet = colorNeighbourOwned;
            } else {
                colorToSet = colorNotOwned;
            }
            objectInfo.Value.GetComponent<MeshRenderer>().material.color = colorToSet;
        }
    }

    public Material CreateMaterial(bool isOwned, bool isNeighbourOwned) {
        Material material = new Material(Shader.Find("Lowpoly/MapDistrict"));
        if (isOwned) {
            material.color = colorOwned;
        } else if (isNeighbourOwned) {
            material.color = colorNeighbourOwned;
        } else {
            material.color = colorNotOwned;
        }
        return material;
    }
    public Material CreateMaterial(int biom) {
        Material material = new Material(Shader.Find("Lowpoly/MapDistrict"));
        // The biome id is cast to the pixel type whose colour the world supervisor supplies.
        material.color = WorldSupervisor.instance.biomMaterials.GetBiomColor((PixelColorsProvider.PixelType)biom);
        return material;
    }
    public int FindAndSelectPoly(Vector2 position) {
        var chosenPolyID = FindPolygonOnCentroidPosition(position);
        SelectPoly(chosenPolyID);

        return chosenPolyID;
    }
    public void SelectPoly(int polygonId) {
        if (selectedPolygon != -1) {
            // The previous selection is lowered and hidden before the new one is shown.
            DeselectPolygon(selectedPolygon);
        }
        ChangePolygonMaterial(polygonId, selectedMaterial, true);

        if (polygonsGameobjects.ContainsKey(polygonId)) {
            polygonsGameobjects[polygonId].transform.localPosition = new Vector3(0, 0.5f, 0);
        }
        selectedPolygon = polygonId;
    }
    public void DeselectPolygon(int polygonId) {
        if (!polygonsGameobjects.ContainsKey(polygonId)) {
            return;
        }
        // Restores the default material and hides the outlines again, matching how CreateLine
        // leaves them.
        polygonsGameobjects[polygonId].transform.localPosition = Vector3.zero;
        ChangePolygonMaterial(polygonId, material, false);
    }
    public int FindPolygonOnCentroidPosition(Vector2 position) {
        int chosenId = -1;
        // Strict < keeps the first polygon found on a tie, and with no polygons the result stays
        // -1. For example, with centroids (0,0) and (10,0) and position (3,1), the distances are
        // about 3.16 and 7.07, so the first polygon wins.
        float minDistanceToCentroid = float.MaxValue;
        foreach (var polygonToId in polygonsData) {
            float distanceToCentroid = Vector2.Distance(polygonToId.Value.centroid.ToVec2(), position);
            if (distanceToCentroid < minDistanceToCentroid) {
                chosenId = polygonToId.Key;
                minDistanceToCentroid = distanceToCentroid;
            }
        }
        return chosenId;
    }
    void ChangePolygonMaterial(int polygon, Material material, bool enable) {
        if (!polygonsGameobjects.ContainsKey(polygon)) {
            return;
        }
        // Inactive children are included because the outlines start hidden.
        var renderers = polygonsGameobjects[polygon].GetComponentsInChildren<Renderer>(true);
        Array.ForEach(renderers, renderer => {
            renderer.material = material;
            renderer.gameObject.SetActive(enable);
        });
    }

    GameObject CreateLine(Vector2[] points) {
        GameObject line = new GameObject("PolygonLine");
        MeshFilter meshFilter = line.AddComponent<MeshFilter>();
        MeshRenderer renderer = line.AddComponent<MeshRenderer>();
        // Width 2. Lines start inactive and appear only when their polygon is selected.
        meshFilter.sharedMesh = LinePolygon.CreateMesh(points, 2);
        renderer.material = material;
        line.SetActive(false);
        return line;
    }
}
