/*
 * Describes a gameplay mode as data: which gameplay modules to activate and with what start data,
 * which buttons to disable, and whether menu buttons show. ModuleStartData subclasses carry a
 * GameObject or a BaseStructure into the module that needs it. The static factories build preset
 * modes without touching the player controller. AddModule, RemoveModule and RemoveAllModules
 * change an existing mode and then ask the player controller to refresh gameplay.
 */
using System.Collections.Generic;
using Equipment;
using UnityEngine;

namespace Menu
{
    /// <summary>
    /// An empty base type, so different payloads fit one dictionary value type.
    /// </summary>
    public class ModuleStartData
    {
    }

    public class GameobjectStartData : ModuleStartData
    {
        public GameObject obj;
        
        public GameobjectStartData(GameObject obj)
        {
            this.obj = obj;
        }
    }

    public class StructureModeData : ModuleStartData
    {
        public BaseStructure baseStructure;

        public StructureModeData(BaseStructure baseStructure)
        {
            this.baseStructure = baseStructure;
        }
    }

    public class PlayerMode
    {
        /// <summary>
        /// Holds one entry per module. The value may be null, as in terrain editing.
        /// </summary>
        public Dictionary<GameplayModules, ModuleStartData> modulesToActivate = new Dictionary<GameplayModules, ModuleStartData>();

        public List<GameplayButtons> buttonsToDeactivate = new List<GameplayButtons>();

        public bool showMenuButtons = true;

        /// <summary>
        /// Scans the keys one by one, giving the same answer as ContainsKey.
        /// </summary>
        public bool ContainsModule(GameplayModules module)
        {
            foreach (KeyValuePair<GameplayModules, ModuleStartData> item in modulesToActivate)
            {
                if (item.Key == module)
                {
                    return true;
                }
            }

            return false;
        }

        public void AddModule(GameplayModules moduleToAdd, ModuleStartData moduleStartData)
        {
            // Assigning through the indexer replaces existing start data, whereas Add in the
            // factories throws on a duplicate key.
            modulesToActivate[moduleToAdd] = moduleStartData;
            // Every change triggers its own refresh, so three changes cause three refreshes.
            WorldSupervisor.instance.playerController.TryToUpdateGameplay();
        }

        public void RemoveModule(GameplayModules moduleToRemove)
        {
            modulesToActivate.Remove(moduleToRemove);
            WorldSupervisor.instance.playerController.TryToUpdateGameplay();
        }

        public void RemoveAllModules()
        {
            modulesToActivate.Clear();
            WorldSupervisor.instance.playerController.TryToUpdateGameplay();
        }

        public static PlayerMode GetStructureMode(BaseStructure structure)
        {
            PlayerMode mode = new PlayerMode();
            mode.modulesToActivate.Add(GameplayModules.StructurePlacing, new StructureModeData(structure));
            // Structure and furniture placing disable the same four buttons and hide the menu
            // buttons. They differ only in the module.
            mode.buttonsToDeactivate.Add(GameplayButtons.Build);
            mode.buttonsToDeactivate.Add(GameplayButtons.Map);
            mode.buttonsToDeactivate.Add(GameplayButtons.Manage);
            mode.buttonsToDeactivate.Add(GameplayButtons.Catalog);
            mode.showMenuButtons = false;
            return mode;
        }

        public static PlayerMode GetFurnitureMode(BaseStructure structure)
        {
            PlayerMode mode = new PlayerMode();
            mode.modulesToActivate.Add(GameplayModules.FurniturePlacing, new StructureModeData(structure));
            mode.buttonsToDeactivate.Add(GameplayButtons.Build);
            mode.buttonsToDeactivate.Add(GameplayButtons.Map);
            mode.buttonsToDeactivate.Add(GameplayButtons.Manage);
            mode.buttonsToDeactivate.Add(GameplayButtons.Catalog);
            mode.showMenuButtons = false;
            return mode;
        }

        public static PlayerMode GetTerrainEditingMode()
        {
            PlayerMode mode = new PlayerMode();
            // Terrain editing has no start data and disables no buttons; only the menu buttons are
            // hidden.
            mode.modulesToActivate.Add(GameplayModules.TerrainEditing, null);
            mode.showMenuButtons = false;
            return mode;
        }

        public static PlayerMode GetRidingMode(GameObject obj)
        {
            PlayerMode mode = new PlayerMode();
            var startData = new GameobjectStartData(obj);
            mode.modulesToActivate.Add(GameplayModules.Riding, startData);
            // Riding keeps the menu buttons visible, as in the default.
            mode.showMenuButtons = true;
            return mode;
        }
    }
}
