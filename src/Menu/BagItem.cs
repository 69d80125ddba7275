/*
 * A list entry showing an icon, a name and an optional count. Each Init overload fills these from
 * raw sprites and strings or from an ItemEntry.
 */
using Equipment;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class BagItem : MonoBehaviour
    {
        public Image icon;
        public Text itemName;
        public Text count;

        public void Init(Sprite image, string text)
        {
            icon.sprite = image;
            icon.preserveAspect = true;
            itemName.text = text;
        }

        public void Init(Sprite image, string text1, string text2)
        {
            icon.sprite = image;
            icon.preserveAspect = true;
            itemName.text = text1;
            // This overload writes to count without a null check, so count must be assigned here.
            count.text = text2;
        }

        public void Init(ItemEntry entry)
        {
            icon.sprite = entry.item.GetImageRep();
            itemName.text = entry.item.GetName();
            // Only this overload allows the count field to be left unassigned.
            if(count != null) count.text = entry.count.ToString();
            icon.preserveAspect = true;
        }
    }
}
