/*
 * Holds an inspector-set sector asset with x and y coordinates, a width, a height and a
 * heights-only flag, and runs Test both on Start and from the component's context menu.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SpriteRenderer))]
public class TestReadSectorAsset : MonoBehaviour
{
    public WorldGenerator.SectorAsset asset;
    public int x = 0;
    public int y = 0;
    public bool testOnlyHeights = false;
    public int w = 16;
    public int h = 16;

    void Start()
    {
        Test();
    }

    [ContextMenu("Run test")]
    void Test()
    {
    }
}
