/*
 * Flies a pooled icon from its parent's origin to a target transform. It grows from 0.5 to 1.3
 * while moving linearly in X. In Y it first dips 2 units below the start over half the time, then
 * eases up to the target's height. When the second Y tween ends, it runs the callback and returns
 * itself to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class ItemMoveToTarget : MonoBehaviour
{
    [SerializeField] private Image img;
    public void InitAndMove(Sprite sprite, Transform tf_target, System.Action act)
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = new Vector3(.5f, .5f, .5f);
        img.sprite = sprite;
        this.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), .4f);
        Vector3 startPos = this.transform.position;
        Vector3 endPos = tf_target.position;


        float duration = .35f; // Total duration

        // Move horizontally (X).
        this.transform.DOMoveX(endPos.x, duration).SetEase(Ease.Linear);

        // At the same time, dip and then rise on the Y-axis.
        this.transform.DOMoveY(startPos.y - 2f, duration / 2).SetEase(Ease.OutQuad).OnComplete(
            () =>
            {
                this.transform.DOMoveY(endPos.y, duration / 2).SetEase(Ease.InQuad).OnComplete(
                    () =>
                    {
                        act();
                        ObjectPoolingManager.Instance.DespawnPool(this.gameObject);
                    }
                    );
            }
        );




    }

}
