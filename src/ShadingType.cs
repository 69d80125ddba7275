// How a terrain mesh is built: Full gives every triangle its own vertices (hard low-poly edges),
// Basic shares the grid vertices, Perlin shares them and takes smooth normals.
public enum ShadingType
{
    Basic,
    Full,
    Perlin
}
