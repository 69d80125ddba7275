// The eight compass neighbours of a chunk; Top is +z and Right is +x.
public enum Direction
{
    Top,
    TopRight,
    Right,
    BottomRight,
    Bottom,
    BottomLeft,
    Left,
    TopLeft
}
