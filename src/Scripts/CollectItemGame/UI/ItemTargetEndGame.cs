/*
 * Shows an end-of-game goal icon. It loads the sprite in the background and shows the remaining
 * amount, or a tick instead when the amount is zero or less.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemTargetEndGame : MonoBehaviour
{
    public Image img;
    [SerializeField] GameObject GO_Tick;
    [SerializeField] TextMeshProUGUI txtAmount;


    public void Init(string id, int amount)
    {
        SpriteLoader.LoadSpriteAsync(id, img).Forget();
        txtAmount.text = amount.ToString();
        if (amount <= 0)
        {
            this.txtAmount.gameObject.SetActive(false);
            GO_Tick.SetActive(true);
        }
        else
        {
            this.txtAmount.gameObject.SetActive(true);
            GO_Tick.SetActive(false);
        }
    }
}
