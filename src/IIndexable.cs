// Something that stands at an integer 3D index, such as a chunk.
public interface IIndexable
{
    IVector3Index GetIndex();
}
