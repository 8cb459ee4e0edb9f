// Stand-in for Unity's UnityEngine.Playables (PlayableDirector), UnityEngine.Rendering (SortingGroup) and UnityEngine.PlayerLoop
// (Initialization): src only imports these namespaces, so each holds one of Unity's types, with no members.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour { }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour { }
}

namespace UnityEngine.PlayerLoop
{
    public struct Initialization { }
}
