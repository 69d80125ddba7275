// Stand-in for the DOTween asset: the game only names its namespace.
namespace DG.Tweening
{
    internal static class NamespaceAnchor
    {
    }
}
