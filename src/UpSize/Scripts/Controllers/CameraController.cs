/*
 * Zooms the orthographic view to follow a scale: each SetOrthorSizeCamera call kills the running
 * zoom and tweens to the new size over zoomDuration. The virtual camera's lens takes the tween
 * when one is assigned; otherwise the assigned camera, or Camera.main found once and kept, does.
 */
using Cinemachine;
using DG.Tweening;
using UnityEngine;

public class CameraController : Singleton<CameraController>
{
    [SerializeField] private Camera mainCamera;
    [SerializeField] private CinemachineVirtualCamera virtualCam;
    [SerializeField] private float sizePerScale = 8f;     // orthographic size for a hole of scale 1
    [SerializeField] private float zoomDuration = 0.5f;

    private Tween tweenZoom;

    public CinemachineVirtualCamera GetVirtualCam()
    {
        return virtualCam;
    }

    // The view widens as the hole grows (through the virtual camera's lens when there is one)
    public void SetOrthorSizeCamera(float scale)
    {
        // Scale is floored at 0.1; with sizePerScale 8, scale 2 gives 16 and scale 0 gives 0.8.
        float targetSize = sizePerScale * Mathf.Max(scale, 0.1f);
        tweenZoom?.Kill();
        if (virtualCam != null)
        {
            tweenZoom = DOTween.To(() => virtualCam.m_Lens.OrthographicSize, x => virtualCam.m_Lens.OrthographicSize = x, targetSize, zoomDuration);
            return;
        }

        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }
        if (mainCamera != null)
        {
            tweenZoom = DOTween.To(() => mainCamera.orthographicSize, x => mainCamera.orthographicSize = x, targetSize, zoomDuration);
        }
    }

    public override void OnDestroy()
    {
        tweenZoom?.Kill();
        base.OnDestroy();
    }
}
