/*
 * A collectable item asset with its sprite, the tool needed to gather it and the biome it belongs
 * to. ToItem produces a plain Item carrying only the name and type, so the sprite, tool and biome
 * are dropped. GetToolSprite looks up the tool's sprite through the current player's tool
 * collection.
 */
using BuildSystem;
using Common.Managers;
using UnityEngine;
using WorldGenerator;
using WorldGenerator.Tiles;

namespace Equipment
{
    [CreateAssetMenu(fileName = "Item", menuName = "Items/Collectable", order = 1)]
    public class Collectable : Item
    {
        public Sprite graphic;
        public PlayerTool toolToGather;
        public PixelColorsProvider.PixelType biom;

        /// <summary>
        /// Does not set graphic or toolToGather; those come from the asset.
        /// </summary>
        public void Init(string itemName, ItemTypes type, PixelColorsProvider.PixelType biom)
        {
            this.itemName = itemName;
            this.type = type;
            this.biom = biom;
        }

        public static Item ToItem(Collectable collectable)
        {
            var ret = CreateInstance<Item>();
            ret.Init(collectable.itemName, collectable.type);
            return ret;
        }

        public override Sprite GetImageRep()
        {
            return graphic;
        }

        public Sprite GetToolSprite()
        {
            return WorldSupervisor.instance.GetPlayerScript().toolCollection.GetSpriteByType(toolToGather);
        }
    }
}
