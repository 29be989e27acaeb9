// Stand-in for Unity's profiling markers (namespace Unity.Profiling): src only imports the namespace; the marker
// measures nothing and records nothing.
namespace Unity.Profiling
{
    public struct ProfilerMarker
    {
        public ProfilerMarker(string name) { }
        public void Begin() { }
        public void End() { }
    }
}
