/*
 * Animates one pooled coin icon from a spawn area to a coin bar. CoinManager spawns it through
 * ObjectPoolingManager and calls Move, which scatters it around the spawn point, tweens it to the
 * target and, on arrival, refreshes the coin text, plays the collect sound and hands the object
 * back to the pool. Tweens on its transform are killed whenever it is disabled or destroyed.
 */
using DG.Tweening;
using UnityEngine;

public class CoinFly : MonoBehaviour
{
    [SerializeField] private RectTransform rectTransform;

    public float duration;

    public void Move(Transform tfSpawn, RectTransform targetCoinBar)
    {
        // Re-parenting under the spawn transform makes the following localPosition relative to it,
        // which replaces the position the pool spawned it at.
        transform.SetParent(tfSpawn);
        transform.localScale = Vector3.one;
        // The integer Random.Range gives a tilt of 0 to 179 degrees around Z.
        transform.rotation = Quaternion.Euler(new Vector3(0, 0f, Random.Range(0, 180)));
        transform.localPosition = new Vector3(Random.Range(-80, 80), Random.Range(-80f, 80f), 0);

        // The coin text is read from saved data on arrival, so the new total must already be
        // saved, and each coin that lands rewrites the same full total.
        rectTransform.DOMove(targetCoinBar.transform.position, duration, false)
            .SetEase(Ease.InOutQuad)
            .OnComplete(() =>
            {
                // Update UI coin here
                Singleton<CoinManager>.Instance.UpdateUICoin();
                Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Collect_Coin);
                // Despawn after tweening complete
                ObjectPoolingManager.Instance.DespawnPool(gameObject);
            });
    }

    // Hàm di chuyển theo cung parabol
    private void MoveAlongParabola(Transform target, Vector3 startPos, Vector3 endPos, float height, float duration,
        System.Action onComplete)
    {
        float elapsedTime = 0f;
        Vector3 midPoint = (startPos + endPos) / 2 + Vector3.up * height; // Điểm giữa bị nâng cao lên để tạo cung

        DOTween.To(() => elapsedTime, x => elapsedTime = x, duration, duration)
            .OnUpdate(() =>
            {
                float t = elapsedTime / duration;
                Vector3 firstHalf = Vector3.Lerp(startPos, midPoint, t);
                Vector3 secondHalf = Vector3.Lerp(midPoint, endPos, t);
                target.localPosition = Vector3.Lerp(firstHalf, secondHalf, t);
            })
            .OnComplete(() => { onComplete?.Invoke(); });
    }

    private void OnDisable()
    {
        transform.DOKill();
    }

    private void OnDestroy()
    {
        transform.DOKill();
    }
}
