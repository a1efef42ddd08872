/*
 * Shows a goal icon backed by the list of level objects still to collect. Init resets the tick and
 * the count and loads the sprite into both images without waiting. ClaimItem removes a collected
 * object; given a callback, it also flies a pooled icon here, and on arrival the icon runs the
 * callback and punches the scale. When the list becomes empty, the count hides, one of four voice
 * lines and the tick animation play, and the object disables itself after 1.5 seconds.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class ItemTarget : MonoBehaviour
{
    public List<Transform> listTF_Item = new List<Transform>();
    public Image img;
    [SerializeField] private Image imgWhite;
    [SerializeField] private TextMeshProUGUI txtAmount;
    [SerializeField] GameObject GO_Tick;
    public string m_ID;
    Tween tween;
    public void Init(string id)
    {
        GO_Tick.SetActive(false);
        txtAmount.gameObject.SetActive(true);
        m_ID = id;
        SpriteLoader.LoadSpriteAsync(id, img).Forget();
        SpriteLoader.LoadSpriteAsync(id, imgWhite).Forget();
        
    }
    public void ClaimItem(Transform tfItem, System.Action act)
    {
        listTF_Item.Remove(tfItem);

        // A null callback still removes the object and can complete the target, but it skips the
        // flight and the count refresh.
        if (act != null)
        {
            ItemMoveToTarget item = ObjectPoolingManager.Instance.SpawnPooling("ItemMoveTarget", transform.position).GetComponent<ItemMoveToTarget>();
            item.transform.SetParent(MainCanvas.Instance.TF_MidPanel);
            item.InitAndMove(img.sprite, this.transform, () =>
            {
                // The scale is reset and the previous punch killed, so quick successive arrivals
                // do not compound the punch.
                transform.localScale = Vector3.one;
                act();
                tween.Kill();
                tween = transform.DOPunchScale(new Vector2(.1f, .1f), .1f, 10, 1);
            });
            UpdateUI();
        }

        if (listTF_Item.Count == 0)   //Done task
        {
            this.txtAmount.gameObject.SetActive(false);
            GO_Tick.SetActive(true);
            // Random.Range(0, 4) yields 0 to 3, so one of the four voice lines always plays.
            switch (Random.Range(0, 4))
            {
                case 0:
                    SoundManager.Instance.PlaySoundOneShotButton(SoundType.SFX_voice_delicious);
                    break;
                case 1:
                    SoundManager.Instance.PlaySoundOneShotButton(SoundType.SFX_voice_sodelicious);
                    break;
                case 2:
                    SoundManager.Instance.PlaySoundOneShotButton(SoundType.SFX_voice_tasty);
                    break;
                case 3:
                    SoundManager.Instance.PlaySoundOneShotButton(SoundType.SFX_voice_yummy);
                    break;
                default:
                    break;
            }
            GO_Tick.GetComponent<Animator>().Play("AnimTick");
            DOVirtual.DelayedCall(1.5f, () =>
            {
                gameObject.SetActive(false);
            });
        }
    }

    public void UpdateUI()
    {
        txtAmount.text = "x" + listTF_Item.Count;
    }
}
