using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class ResponsiveCanvasScaler : MonoBehaviour
{
    public Vector2 baseResolution = new Vector2(1920, 1080);
    [Range(0f, 1f)]
    public float matchWidthOrHeight = 0.5f;

    private CanvasScaler canvasScaler;

    /// <summary>
    /// Runs once, so a resolution or orientation change after Start is not applied again.
    /// </summary>
    void Start()
    {
        canvasScaler = GetComponent<CanvasScaler>();
        ApplyResponsiveSettings();
    }

    void ApplyResponsiveSettings()
    {
        // Đặt chế độ scaling của UI
        canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;

        // Thiết lập giá trị tham chiếu dựa trên bố cục ban đầu
        canvasScaler.referenceResolution = baseResolution;

        // Điều chỉnh tỷ lệ matchWidthOrHeight dựa trên tỷ lệ màn hình
        float currentAspect = (float)Screen.width / Screen.height;
        float baseAspect = baseResolution.x / baseResolution.y;

        // Wider than the base (e.g. 2340x1080, aspect 2.17 > 1.78) matches height (1) and narrower
        // matches width (0). The inspector value is used only when the float aspects are exactly
        // equal.
        if (currentAspect > baseAspect)
        {
            // Nếu tỷ lệ hiện tại cao hơn, ưu tiên chiều ngang
            canvasScaler.matchWidthOrHeight = 1f;
        }
        else if (currentAspect < baseAspect)
        {
            // Nếu tỷ lệ hiện tại thấp hơn, ưu tiên chiều dọc
            canvasScaler.matchWidthOrHeight = 0f;
        }
        else
        {
            // Tỷ lệ giống nhau, sử dụng giá trị mặc định
            canvasScaler.matchWidthOrHeight = matchWidthOrHeight;
        }
    }
}
