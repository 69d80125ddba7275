/*
 * Defines an item as a ScriptableObject asset with a name, a type, a category and a sprite. The
 * display name comes from the TranslationsManager. Its key is either the explicit translation key
 * or one built from type and name. Equality and hashing both depend on itemName.
 */
using System;
using Common.Managers;
using Equipment;
using UnityEngine;

namespace Equipment
{
    [CreateAssetMenu(fileName = "Item", menuName = "Items/GenericItem", order = 1)]
    public class Item : ScriptableObject
    {
        public string itemName;

        public string translationKey;

        public ItemTypes type;

        public CatalogTypes connectedCategory;

        public Sprite representation;

        public Item()
        {
        }

        public void Init(string itemName, ItemTypes type)
        {
            this.itemName = itemName;
            this.type = type;
        }

        public virtual Sprite GetImageRep()
        {
            return this.representation;
        }

        public string GetName()
        {
            // Looks up the constructed key, with itemName as the second argument.
            return Manager.Get<TranslationsManager>().GetText(this.ConstructTranslationKey(), this.itemName);
        }

        private string ConstructTranslationKey()
        {
            // Example: type Resource and name Wood with no explicit key give resource.wood.
            return !this.translationKey.IsNullOrEmpty() ? this.translationKey : string.Format("{0}.{1}", this.type.ToString().ToLower(), this.itemName.ToLower());
        }

        public override bool Equals(object other)
        {
            // Objects of different runtime types, subclasses included, never compare equal.
            if (other == null || !this.GetType().Equals(other.GetType()))
            {
                return false;
            }
            Item item = other as Item;
            return this.itemName.Equals(item.itemName);
        }

        public override int GetHashCode()
        {
            // Hashes itemName, matching Equals. An empty name falls back to the default hash.
            if (!string.IsNullOrEmpty(this.itemName))
            {
                return this.itemName.GetHashCode();
            }
            return base.GetHashCode();
        }
    }
}
