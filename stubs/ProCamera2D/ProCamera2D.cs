// Stand-in for the ProCamera2D plug-in (Com.LuisPedroFonseca.ProCamera2D): keeps the camera's target list
// and in LateUpdate moves its own GameObject (the camera) to the targets' influence-weighted centre on x and y,
// keeping z; ProCamera2DCameraWindow holds its rect. No smoothing, zoom, boundaries, camera-window clamping or
// other extensions; durations are applied at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    [Serializable]
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1f;
        public float TargetInfluenceV = 1f;
        public Vector2 TargetOffset;
    }

    public class ProCamera2D : MonoBehaviour
    {
        static ProCamera2D _instance;
        static bool _hooked;

        public static ProCamera2D Instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<ProCamera2D>();
                return _instance;
            }
        }

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();

        void Awake()
        {
            if (!_hooked) { _hooked = true; Host.Resetting += () => _instance = null; }
            _instance = this;
        }

        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default)
        {
            var t = CameraTargets.Find(c => c.TargetTransform == targetTransform);
            if (t == null) CameraTargets.Add(t = new CameraTarget { TargetTransform = targetTransform });
            t.TargetInfluenceH = targetInfluenceH;
            t.TargetInfluenceV = targetInfluenceV;
            t.TargetOffset = targetOffset;
            return t;
        }

        public void RemoveCameraTarget(Transform targetTransform, float duration = 0f)
            => CameraTargets.RemoveAll(c => c.TargetTransform == targetTransform);

        public void RemoveAllCameraTargets(float duration = 0f) => CameraTargets.Clear();

        void LateUpdate()
        {
            float sx = 0, sy = 0, wx = 0, wy = 0;
            foreach (var t in CameraTargets)
            {
                if (t == null || t.TargetTransform == null) continue;
                var p = t.TargetTransform.position;
                sx += (p.x + t.TargetOffset.x) * t.TargetInfluenceH; wx += t.TargetInfluenceH;
                sy += (p.y + t.TargetOffset.y) * t.TargetInfluenceV; wy += t.TargetInfluenceV;
            }
            if (wx <= 0f && wy <= 0f) return;
            var pos = transform.position;
            transform.position = new Vector3(wx > 0f ? sx / wx : pos.x, wy > 0f ? sy / wy : pos.y, pos.z);
        }
    }

    public class ProCamera2DCameraWindow : MonoBehaviour
    {
        public Rect CameraWindowRect;
    }
}
