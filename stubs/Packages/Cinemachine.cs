// Stand-in for Cinemachine's CinemachineVirtualCamera: the live camera (highest Priority) keeps its offset to Follow,
// looks at LookAt, and drives Camera.main's pose and lens each LateUpdate.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    [System.Serializable]
    public struct LensSettings
    {
        public float FieldOfView, OrthographicSize, NearClipPlane, FarClipPlane;
        public static LensSettings Default => new LensSettings { FieldOfView = 40f, OrthographicSize = 10f, NearClipPlane = 0.1f, FarClipPlane = 5000f };
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int m_Priority = 10;
        public Transform m_Follow, m_LookAt;
        public LensSettings m_Lens = LensSettings.Default;
        Vector3 offset; Transform offsetFor;
        static readonly List<CinemachineVirtualCamera> live = new List<CinemachineVirtualCamera>();

        public Transform Follow { get => m_Follow; set => m_Follow = value; }
        public Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
        public int Priority { get => m_Priority; set => m_Priority = value; }
        public bool IsLive
        {
            get
            {
                live.RemoveAll(c => c == null || !c.isActiveAndEnabled);
                CinemachineVirtualCamera best = null;
                foreach (var c in live) if (best == null || c.m_Priority > best.m_Priority) best = c;
                return best == this;
            }
        }

        void OnEnable() { if (!live.Contains(this)) live.Add(this); }
        void OnDisable() => live.Remove(this);

        void LateUpdate()
        {
            if (m_Follow)
            {
                if (offsetFor != m_Follow) { offset = transform.position - m_Follow.position; offsetFor = m_Follow; }
                transform.position = m_Follow.position + offset;
            }
            if (m_LookAt) transform.LookAt(m_LookAt);
            var cam = Camera.main;
            if (cam == null || !IsLive) return;
            cam.transform.position = transform.position;
            cam.transform.rotation = transform.rotation;
            if (cam.orthographic) cam.orthographicSize = m_Lens.OrthographicSize;
            else cam.fieldOfView = m_Lens.FieldOfView;
        }
    }
}
