/*
 * Holds one lake's bounding box of corner positions and its lowest elevation; start (2, 4) and end
 * (10, 8) give size (8, 4) and possibleCenter (6, 6).
 */
using UnityEngine;
using WorldGenerator;

[System.Serializable]
public class Lake
{
    public Vector2i start;
    public Vector2i end;
    public Vector2i size;
    public Vector2i possibleCenter;
    public float elevation;
    public float surfaceHeight;

    public Lake( Vector2i start, Vector2i end, float elevation )
    {
        this.start = start;
        this.end = end;
        this.elevation = elevation;
        this.size = end - start;
        this.possibleCenter = ( end - start ) / 2 + start;
    }
}
