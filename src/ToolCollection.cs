// The player's tools: for each PlayerTool the model held in hand and its icon.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ToolCollection
{
    [Serializable]
    public class ToolEntry
    {
        public PlayerTool tool;
        public GameObject prefab;
        public Sprite sprite;
    }

    public List<ToolEntry> tools = new List<ToolEntry>();

    public Sprite GetSpriteByType(PlayerTool tool)
    {
        ToolEntry entry = tools.Find(t => t.tool == tool);
        return entry != null ? entry.sprite : null;
    }

    public GameObject GetPrefabByType(PlayerTool tool)
    {
        ToolEntry entry = tools.Find(t => t.tool == tool);
        return entry != null ? entry.prefab : null;
    }
}
