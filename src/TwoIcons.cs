/*
 * Swaps an Image between two id-tagged sprites by id, while keeping the first sprite's original as
 * a backup for restoring.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class IdIcon
{
    public string id;
    public Sprite sprite;
}

[RequireComponent(typeof(Image))]
public class TwoIcons : MonoBehaviour
{

    public Sprite backup;
    public IdIcon first;
    public IdIcon second;

    private Image _image;
    /// <summary>
    /// Fetches the Image once on first access and caches it; RequireComponent ensures it exists.
    /// </summary>
    private Image image
    {
        get
        {
            if(this._image == null)
            {
                this._image = this.GetComponent<Image>();
            }

            return this._image;
        }
    }

    /// <summary>
    /// A null sprite resets the first entry to the backup instead of storing null.
    /// </summary>
    public void SetFirst(Sprite sprite)
    {
        if (sprite != null)
        {
            first.sprite = sprite;
            return;
        }

        first.sprite = backup;
    }

    void Awake () {
        // Saves the first entry's authored sprite so SetFirst(null) and RestoreBackUp can return
        // to it.
        backup = first.sprite;
	}

    public void RestoreBackUp()
    {
        first.sprite = backup;
    }

    /// <summary>
    /// Checks both ids in turn, so if both match the second sprite wins; an unknown id leaves the
    /// image unchanged.
    /// </summary>
    public void Swap(string id)
    {
        if(first.id.Equals(id))
        {
            image.sprite = first.sprite;
        }

        if(second.id.Equals(id))
        {
            image.sprite = second.sprite;
        }
    }
}
