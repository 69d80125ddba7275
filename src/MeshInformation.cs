/*
 * Holds terrain mesh data, vertices plus one triangle list per biome colour, and turns it into a
 * Unity Mesh and a matching material array. CreateMesh makes one submesh per subtris entry and
 * GetMaterials one material per entry, both in the dictionary's enumeration order. Material i
 * therefore pairs with submesh i as long as subtris is not changed between the two calls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WorldGenerator;

public class MeshInformation
{
    public List<Vector3> vertices;
    public Dictionary<Color, List<int>> subtris;

    /// <summary>
    /// Shared across all instances, with one array per vertex count; callers receive the same array
    /// and must not modify it.
    /// </summary>
    private static Dictionary<int, Vector3[]> upNormals = new Dictionary<int, Vector3[]>();
    public Dictionary<Color, float> minVertices;
    public  ShadingType  shading;

    public MeshInformation(List<Vector3> vertices, Dictionary<Color, List<int>> subtris,  Dictionary<Color, float> minVertices, ShadingType shading)
    {
        this.vertices = vertices;
        this.subtris = subtris;
        this.minVertices = minVertices;
        this.shading = shading;
    }

    /// <summary>
    /// Drops the references so the data can be collected; CreateMesh returns null afterwards.
    /// </summary>
    public void Clear()
    {
        this.vertices = null;
        this.subtris = null;
        this.minVertices = null;
    }
    
    public static Vector3[] GetUpNormals(int count)
    {
        if (!upNormals.ContainsKey(count))
        {
            upNormals[count] = new Vector3[count];
            for (var i = 0; i < count; i++)
            {
                upNormals[count][i] = Vector3.up;
            }
        }

        return upNormals[count];
    }
    
    

    /// <summary>
    /// Returns null when no triangles carry that type's colour.
    /// </summary>
    public List<int> GetSubtris(PixelColorsProvider.PixelType type)
    {
        var color = PixelColorsProvider.PixelTypeColor((int)type);
        if (subtris.ContainsKey(color))
        {
            return subtris[color];
        }
        return null;
    }

    public Material[] GetMaterials(BiomMaterials materialProvider)
    {
        Material[] materials = new Material[subtris.Count];
        var i = 0;
        foreach (var kp in subtris)
        {
            var type = PixelColorsProvider.ColorToPixelType(kp.Key);
            // Colours with no programmed type fall back to the ocean material, which keeps the
            // array the same length as the submesh count.
            if (type == PixelColorsProvider.PixelType.NOT_PROGRAMED)
            {
                type = PixelColorsProvider.PixelType.OCEAN;
            }
            materials[i++] = materialProvider.GetBiomMaterial(type);
        }

        return materials;
    }

    public Mesh CreateMesh()
    {
        Mesh mesh = new Mesh();
        
        // After Clear, vertices is null and no mesh is built.
        if (vertices == null)
        {
            return null;
        }
        mesh.SetVertices(vertices);
        mesh.subMeshCount = subtris.Count;
        var i = 0;
        foreach (var kp in subtris)
        {
            mesh.SetTriangles(kp.Value,i);
            i++;
        }

         // Perlin shading uses normals computed by Unity; any other shading gets flat upward
         // normals from the shared cache.
         if (shading == ShadingType.Perlin)
         {
             mesh.RecalculateNormals();
         }
         else
         {
             mesh.normals = GetUpNormals(mesh.vertices.Length);

         }

        return mesh;
    }

    public List<Vector3> GetBottomVertices()
    {
        var size= (int) Mathf.Sqrt(vertices.Count); 
        
        
        return null;
    }

    Vector3[] RecalculateNormals(List<Vector3> vertices, int[] triangles)
    {
 
        Debug.LogError(triangles.Length + " " + vertices.Count);
        var normals = new Vector3[vertices.Count];
        
        for (var i = 0; i < triangles.Length; i +=3)
        {
            var normal = Vector3.Cross(vertices[triangles[i+1]] - vertices[triangles[i]], vertices[triangles[i+2]] - vertices[triangles[i]]).normalized;
            normals[triangles[i]] = normal;
            normals[triangles[i + 1]] = normal;
            normals[triangles[i + 2]] = normal;
        }
        return normals;
    }
}
