/*
 * Shows progress toward collecting a number of one item as "owned/required", with the owned amount
 * read from the player's items in ItemManager. Init stores the item and target, and Refresh
 * re-reads the count.
 */
using UnityEngine;
using Equipment;
using UnityEngine.UI;
using Common.Managers;

public class CollectGoalTrackingItem : MonoBehaviour
{
    #region PublicFields

    public Item itemTracked;

    public Image itemToCollect;
    public Text progressText;

    public int itemsRequired;

    #endregion

    #region PublicMethods

    public void Init(Item toTrack, int required)
    {
        itemTracked = toTrack;

        itemToCollect.sprite = toTrack.GetImageRep();

        itemsRequired = required;

        // For example, 3 held with 10 required gives "3/10".
        progressText.text = Manager.Get<ItemManager>().playerItems.ItemCount(itemTracked) + "/" + itemsRequired;
    }

    public void Refresh()
    {
        progressText.text = Manager.Get<ItemManager>().playerItems.ItemCount(itemTracked) + "/" + itemsRequired;
    }

    #endregion

}
