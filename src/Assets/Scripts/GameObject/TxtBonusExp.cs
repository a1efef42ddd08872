/*
 * Pooled "+exp" popup: Spawn fades the text out while raising it, then returns the object to
 * ObjectPoolingManager. Both tweens are killed on a new Spawn and on disable, so a reused object
 * never runs two animations.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TxtBonusExp : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI txtExp;
    [SerializeField] private float floatHeight = 1.5f;
    [SerializeField] private float duration = 0.8f;

    private Tween tweenMove, tweenFade;

    // The "+exp" text over a hole of that scale: floats up, fades, then goes back to the pool
    public void Spawn(int exp, float scale)
    {
        tweenMove?.Kill();
        tweenFade?.Kill();

        // Floored at 1: scale 0.5 gives size 1; scale 2 gives size 2, starting 2 units up and
        // rising 3 more (floatHeight 1.5 times 2).
        float size = Mathf.Max(scale, 1f);
        txtExp.text = "+" + exp;
        transform.localScale = Vector3.one * size;
        transform.position += Vector3.up * size;

        tweenFade = txtExp.DOFade(0, duration).From(1);
        tweenMove = transform.DOMoveY(transform.position.y + floatHeight * size, duration).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            ObjectPoolingManager.Instance.DespawnPool(gameObject);
        });
    }

    private void OnDisable()
    {
        tweenMove?.Kill();
        tweenFade?.Kill();
    }
}
