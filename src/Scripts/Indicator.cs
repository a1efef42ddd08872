/*
 * Pairs a target Transform with an icon sprite through Init, and exposes arrow and indicator
 * RectTransforms publicly.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Indicator : MonoBehaviour
{
    [SerializeField] Image imgIcon;
    public Transform target;

    public RectTransform arrowUI;
    public RectTransform rectIndicator;

    public void Init(Transform tf, Sprite spr)
    {
        target = tf;
        imgIcon.sprite = spr;
    }
}
