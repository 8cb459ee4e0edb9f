// Stand-in for Unity's UnityEngine.LayerMask: Unity's built-in layers and the project's named ones.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        // Layer names by index: Unity's built-in ones, then the user layers the project names.
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "3D_UI", "Treasure_UI" };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);
    }
}
