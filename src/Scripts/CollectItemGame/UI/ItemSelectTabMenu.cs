/*
 * Switches a menu tab's look. Select enlarges and shows the background, disables the button so the
 * active tab cannot be pressed again, and restarts the selection animation from its first frame.
 * UnSelect reverses these steps and disables the animator.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class ItemSelectTabMenu : MonoBehaviour
{
    [SerializeField] private Button btnSelect;
    [SerializeField] private Image imgBG;
    [SerializeField] private Animator anim;
    void Start()
    {
        anim = GetComponent<Animator>();
    }
    public void Select()
    {
        imgBG.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        imgBG.enabled = true;
        btnSelect.interactable = false;
        anim.enabled = true;
        anim.Play("SelectMenuButton", 0, 0f);
        

    }
    public void UnSelect()
    {
        anim.enabled = false;
        imgBG.transform.localScale = Vector3.one;
        imgBG.enabled = false;
        btnSelect.interactable = true;

    }
}
