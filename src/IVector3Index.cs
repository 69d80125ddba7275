// An integer 3D index, such as a chunk's place in the world grid.
public interface IVector3Index
{
    int GetX();
    int GetY();
    int GetZ();
    bool IsEqual(IVector3Index other);
}
