// Stand-in for Unity's profiling markers (namespace Unity.Profiling): src only imports the namespace, so the
// marker type is here only to give the namespace a member; it has no members and measures nothing.
namespace Unity.Profiling
{
    public struct ProfilerMarker
    {
    }
}
