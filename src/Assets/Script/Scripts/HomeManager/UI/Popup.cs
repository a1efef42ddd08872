/*
 * Base popup: enabling grows the content from scale 0 to 1 in 0.3 seconds, and OnHide hides the
 * panel, shrinks the content to 0, then deactivates the object so the next activation replays the
 * opening.
 */
using DG.Tweening;
using UnityEngine;

public class Popup : MonoBehaviour
{
    public GameObject GO_Panel, GO_Content;

    public virtual void OnEnable()
    {
        GO_Panel.SetActive(true);
        GO_Content.SetActive(true);
        GO_Content.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).From(0).OnComplete(() =>
        {
            if (GO_Panel)
            {
                GO_Panel.SetActive(true);
            }
        });
    }
    public virtual void OnHide()
    {
        GO_Panel.SetActive(false);
        GO_Content.transform.DOScale(Vector3.zero, 0.3f).From(1).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

}
