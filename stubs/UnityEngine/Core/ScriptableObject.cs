// Stand-in for Unity's UnityEngine.ScriptableObject (a data asset base class).
namespace UnityEngine
{
    public class ScriptableObject : Object { }
}
