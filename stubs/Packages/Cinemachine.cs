// Stand-in for Cinemachine's CinemachineVirtualCamera: the live camera (highest priority) keeps its offset to Follow
// and drives Camera.main's pose and lens each LateUpdate.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    [System.Serializable]
    public struct LensSettings
    {
        public float FieldOfView, OrthographicSize;
        public static LensSettings Default => new LensSettings { FieldOfView = 40f, OrthographicSize = 10f };
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int m_Priority = 10;
        public Transform m_Follow;
        public LensSettings m_Lens = LensSettings.Default;
        Vector3 offset; Transform offsetFor;
        static readonly List<CinemachineVirtualCamera> live = new List<CinemachineVirtualCamera>();

        public Transform Follow { get => m_Follow; set => m_Follow = value; }
        public bool IsLive
        {
            get
            {
                live.RemoveAll(c => c == null || !c.isActiveAndEnabled);
                CinemachineVirtualCamera best = null;
                // On a priority tie the camera enabled first stays live here, whereas Cinemachine
                // makes the most recently activated one live.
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
            var cam = Camera.main;
            if (cam == null || !IsLive) return;
            cam.transform.position = transform.position;
            cam.transform.rotation = transform.rotation;
            if (cam.orthographic) cam.orthographicSize = m_Lens.OrthographicSize;
            else cam.fieldOfView = m_Lens.FieldOfView;
        }
    }
}
