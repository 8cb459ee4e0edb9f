// Stand-in for Unity's immediate-mode UnityEngine.GUILayout: the engine stand-in draws no OnGUI, so no button is ever clicked.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static bool Button(string text) => false;
    }
}
