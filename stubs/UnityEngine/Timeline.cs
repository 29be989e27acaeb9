// Stand-in for Unity's Playables and Timeline (UnityEngine.Playables, UnityEngine.Timeline): a plain
// playable graph (nodes with inputs, weights and time), script playables holding their behaviours, playable
// assets, tracks with clips, exposed references, and TimelineHost, the host-only API that plays one track as
// the director would (mixer from CreateTrackMixer, one input per clip from its asset's CreatePlayable, weight 1
// while the time is inside the clip, OnGraphStart on play, then ProcessFrame with the bound object each frame);
// no animation, audio or signal tracks, no blending curves, extrapolation, looping or editor preview.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Playables
{
    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(string id, out bool idValid);
    }

    public struct ExposedReference<T> where T : Object
    {
        public string exposedName;
        public T defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null && !string.IsNullOrEmpty(exposedName))
            {
                var v = resolver.GetReferenceValue(exposedName, out bool valid);
                if (valid) return v as T;
            }
            return defaultValue;
        }
    }

    public struct FrameData
    {
        public float deltaTime { get; internal set; }
        public float weight { get; internal set; }
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
    }

    internal class PlayableNode
    {
        public GraphData graph;
        public PlayableBehaviour behaviour;
        public Playable[] inputs;
        public float[] weights;
        public double time;
    }

    internal class GraphData
    {
        public IExposedPropertyTable resolver;
        public GameObject owner;
        public readonly List<PlayableNode> nodes = new List<PlayableNode>();
        public readonly List<PlayableNode> roots = new List<PlayableNode>();
        public double time;
        public bool started, destroyed;
        public Action<double> layout;   // sets weights and local times for the graph's time
        public Action<FrameData> process;
    }

    public struct Playable
    {
        internal PlayableNode node;
        internal Playable(PlayableNode n) { node = n; }

        public static Playable Null => default;
        public bool IsValid() => node != null && !node.graph.destroyed;

        PlayableNode N => IsValid() ? node : throw new InvalidOperationException("The playable is invalid.");
        public int GetInputCount() => N.inputs.Length;
        public Playable GetInput(int index) => N.inputs[index];
        public double GetTime() => N.time;
        public PlayableGraph GetGraph() => new PlayableGraph(N.graph);

        internal static Playable Create(PlayableGraph graph, PlayableBehaviour behaviour, int inputCount)
        {
            var g = graph.Data;
            var n = new PlayableNode { graph = g, behaviour = behaviour, inputs = new Playable[inputCount], weights = new float[inputCount] };
            g.nodes.Add(n);
            return new Playable(n);
        }
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        internal PlayableNode node;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
            => new ScriptPlayable<T> { node = Playable.Create(graph, new T(), inputCount).node };

        // Each playable gets its own copy of the template, as Unity copies it.
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            var b = template == null ? new T() : (T)CloneMethod.Invoke(template, null);
            return new ScriptPlayable<T> { node = Playable.Create(graph, b, inputCount).node };
        }
        static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public T GetBehaviour() => (T)node?.behaviour;

        public static implicit operator Playable(ScriptPlayable<T> p) => new Playable(p.node);
        public static explicit operator ScriptPlayable<T>(Playable p)
        {
            if (p.node != null && !(p.node.behaviour is T))
                throw new InvalidCastException("Can't cast the playable to ScriptPlayable<" + typeof(T).Name + ">.");
            return new ScriptPlayable<T> { node = p.node };
        }
    }

    public struct PlayableGraph
    {
        readonly GraphData data;
        internal PlayableGraph(GraphData d) { data = d; }
        internal GraphData Data => data ?? throw new InvalidOperationException("The graph is invalid.");

        // Host side: a new graph whose exposed references resolve through the given table.
        public static PlayableGraph Create(IExposedPropertyTable resolver = null) => new PlayableGraph(new GraphData { resolver = resolver });

        public IExposedPropertyTable GetResolver() => Data.resolver;
        public Playable GetRootPlayable(int index) => new Playable(Data.roots[index]);

        // Advances the graph's time by deltaTime and processes one frame (OnGraphStart first, once).
        public void Evaluate(float deltaTime = 0f)
        {
            var g = Data;
            if (g.destroyed) return;
            if (!g.started)
            {
                g.started = true;
                foreach (var n in g.nodes.ToList())
                    n.behaviour?.OnGraphStart(new Playable(n));
            }
            g.time += deltaTime;
            g.layout?.Invoke(g.time);
            g.process?.Invoke(new FrameData { deltaTime = deltaTime, weight = 1f });
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    [Flags]
    public enum ClipCaps { None = 0 }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;
        public TrackClipTypeAttribute(Type clipClass) { inspectedType = clipClass; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public readonly Color color;
        public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }
    }

    public class TimelineClip
    {
        public double start;
        public double duration;
        public double end => start + duration;
        public string displayName;
        public Object asset;
        public TrackAsset parentTrack { get; internal set; }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        List<TimelineClip> m_Clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => m_Clips;

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
            => Playable.Create(graph, null, inputCount);

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;

        // Host side (as the editor does): adds a clip of an asset type the track's TrackClipType allows.
        public TimelineClip CreateClip<T>() where T : PlayableAsset, new()
        {
            if (!GetType().GetCustomAttributes<TrackClipTypeAttribute>(true).Any(a => a.inspectedType.IsAssignableFrom(typeof(T))))
                throw new InvalidOperationException(typeof(T).Name + " is not a clip type of " + GetType().Name + ".");
            var asset = new T();
            var clip = new TimelineClip { asset = asset, displayName = typeof(T).Name, parentTrack = this, duration = asset.duration };
            m_Clips.Add(clip);
            return clip;
        }

        public double duration => m_Clips.Count == 0 ? 0 : m_Clips.Max(c => c.end);
    }

    // Host-only: plays one track as the PlayableDirector would. Play builds the graph (CreateTrackMixer first,
    // then each clip's asset.CreatePlayable as mixer input i, under a root playable whose time is the
    // timeline's); each engine frame (Host.Updated, between Update and LateUpdate) the playing graphs advance by
    // Time.deltaTime: each input's weight is 1 while the time is in [clip.start, clip.end), else 0; the active
    // clips' behaviours and then the mixer get ProcessFrame with the bound object. A graph stops after the frame
    // that reaches the track's end (unless hold is set) or when its owner is destroyed.
    public static class TimelineHost
    {
        internal static readonly List<GraphData> playing = new List<GraphData>();
        static bool hooked;

        public static PlayableGraph Build(TrackAsset track, GameObject owner, object playerData, IExposedPropertyTable resolver = null, bool hold = false)
        {
            var graph = PlayableGraph.Create(resolver);
            var g = graph.Data;
            var clips = track.GetClips().ToList();
            var mixer = track.CreateTrackMixer(graph, owner, clips.Count);
            var m = mixer.node;
            var inputs = new Playable[clips.Count];
            for (int i = 0; i < clips.Count; i++)
            {
                inputs[i] = clips[i].asset is PlayableAsset pa ? pa.CreatePlayable(graph, owner) : Playable.Null;
                if (m != null && i < m.inputs.Length) m.inputs[i] = inputs[i];
            }
            var root = Playable.Create(graph, null, 1).node;
            root.inputs[0] = mixer;
            root.weights[0] = 1f;
            g.roots.Add(root);
            double end = track.duration;
            g.layout = t =>
            {
                root.time = t;
                if (m != null) m.time = t;
                for (int i = 0; i < clips.Count; i++)
                {
                    bool inside = t >= clips[i].start && t < clips[i].end;
                    if (m != null && i < m.weights.Length) m.weights[i] = inside ? 1f : 0f;
                    if (inputs[i].node != null) inputs[i].node.time = inside ? t - clips[i].start : 0;
                }
            };
            g.process = info =>
            {
                for (int i = 0; i < clips.Count; i++)
                {
                    var n = inputs[i].node;
                    float w = m != null && i < m.weights.Length ? m.weights[i] : 0f;
                    if (n?.behaviour != null && w > 0f) n.behaviour.ProcessFrame(inputs[i], new FrameData { deltaTime = info.deltaTime, weight = w }, playerData);
                }
                m?.behaviour?.ProcessFrame(mixer, info, playerData);
                if (!hold && g.time >= end) playing.Remove(g);
            };
            g.owner = owner;
            return graph;
        }

        // Builds the graph and starts it at time 0; OnGraphStart runs at once, frames follow the engine's.
        public static PlayableGraph Play(TrackAsset track, GameObject owner, object playerData, IExposedPropertyTable resolver = null, bool hold = false)
        {
            var graph = Build(track, owner, playerData, resolver, hold);
            if (!hooked)
            {
                hooked = true;
                Host.Updated += Tick;
                Host.Resetting += () => { foreach (var g in playing) g.destroyed = true; playing.Clear(); };
            }
            playing.Add(graph.Data);
            graph.Evaluate(0f);
            return graph;
        }

        static void Tick()
        {
            foreach (var g in playing.ToList())
            {
                if (!playing.Contains(g)) continue;
                if (!ReferenceEquals(g.owner, null) && g.owner == null) { g.destroyed = true; playing.Remove(g); continue; }
                try { new PlayableGraph(g).Evaluate(Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    // A simple exposed-reference table for hosts (the director's role): names to scene objects.
    public class ExposedReferenceTable : IExposedPropertyTable
    {
        public readonly Dictionary<string, Object> values = new Dictionary<string, Object>();
        public Object GetReferenceValue(string id, out bool idValid)
        {
            idValid = id != null && values.TryGetValue(id, out var v) && v != null;
            return idValid ? values[id] : null;
        }
    }
}

namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : Object
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        public virtual double duration => 1.0;
    }
}
