// Stand-in for the Unity engine: LayerMask and the layer name table.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] layerNames = CreateDefaultNames();

        private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        /// <summary>
        /// The layer names come only from this fixed default table and SetLayerName. In Unity they
        /// come from the project's layer settings.
        /// </summary>
        private static string[] CreateDefaultNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        internal static void SetLayerName(int layer, string name)
        {
            layerNames[layer] = name;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < layerNames.Length; i++)
            {
                if (layerNames[i] != null && layerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= layerNames.Length)
            {
                return "";
            }
            return layerNames[layer] ?? "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }
}
