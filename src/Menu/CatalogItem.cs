/*
 * Shows one catalog entry for a BaseStructure with its graphic and the number the player owns, and
 * reports clicks with that structure. Init stores the structure and wires the click, and Refresh
 * re-reads the owned count.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;
using Structure;
using Equipment;


namespace Menu
{
    public class CatalogItem : MonoBehaviour
    {
        #region PublicFields

        public Image image;
        public Button button;
        public Text numberOfItems;

        #endregion

        #region PrivateFields

        private BaseStructure baseStructure;

        #endregion

        #region PublicMethods

        public void Init(BaseStructure baseStructure, Action<BaseStructure> clickAction)
        {
            this.baseStructure = baseStructure;

            image.sprite = baseStructure.graphic;

            // Without a graphic, the image takes CatalogManager's debug color for the structure's
            // catalog type so the entry stays visible. With a graphic, the tint is reset to white.
            if(image.sprite == null)
            {
                image.color = Manager.Get<CatalogManager>().GetDebugColor(baseStructure.catalogType);
            }
            else
            {
                image.color = Color.white;
            }
            
            image.type = Image.Type.Simple;
            image.preserveAspect = true;

            button.onClick.AddListener(delegate ()
            {
                clickAction(baseStructure);
            });

            // The count is looked up by the structure's name in the player's items.
            numberOfItems.text = Manager.Get<ItemManager>().playerItems.ItemCount(baseStructure.structName).ToString();
        }

        public void Refresh()
        {
            numberOfItems.text = Manager.Get<ItemManager>().playerItems.ItemCount(baseStructure.structName).ToString();
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Counts the structure by wrapping its name in a new Item of type Object, which creates a
        /// ScriptableObject instance on every call.
        /// </summary>
        private int GetItemCount()
        {
            Item item = ScriptableObject.CreateInstance<Item>();

            item.Init(baseStructure.structName, ItemTypes.Object);

            return Manager.Get<ItemManager>().playerItems.ItemCount(item);
        }

        #endregion
    }
}
