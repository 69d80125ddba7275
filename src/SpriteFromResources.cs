/*
 * On wake, loads a sprite from a Resources path into an Image with a tint, and releases it on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteFromResources : MonoBehaviour
{
    public string pathToResource;
    public Image image;
    Sprite sprite;
    public Color color = Color.white;

    private void Awake()
    {
        image.gameObject.SetActive(true);
        sprite = Resources.Load<Sprite>(pathToResource);
        image.sprite = sprite;
        image.color = color;
    }

    public void Unload()
    {
        // The Image reference is cleared first so the sprite is no longer in use when it is
        // unloaded.
        image.sprite = null;
        Resources.UnloadAsset(sprite);

        Resources.UnloadUnusedAssets();
    }

    private void OnDestroy()
    {
        Unload();
    }
}
