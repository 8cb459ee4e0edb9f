/*
 * Declares enums for debug info types, update segments and singleton behavior.
 */
namespace MEC
{
    public enum DebugInfoType
    {
        None,
        SeperateCoroutines,
        SeperateTags
    }

    public enum Segment
    {
        /// <summary>
        /// Invalid is set explicitly to -1, and counting continues after it, so Update is 0,
        /// FixedUpdate is 1, and so on up to ManualTimeframe at 8.
        /// </summary>
        Invalid = -1,
        Update,
        FixedUpdate,
        LateUpdate,
        SlowUpdate,
        RealtimeUpdate,
        EditorUpdate,
        EditorSlowUpdate,
        EndOfFrame,
        ManualTimeframe
    }

    public enum SingletonBehavior
    {
        Abort,
        Overwrite,
        Wait
    }
}
