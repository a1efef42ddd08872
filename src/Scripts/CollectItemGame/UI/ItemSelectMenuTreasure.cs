/*
 * Runs the action given to Init and shows its highlight on Select; UnSelect only hides the
 * highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSelectMenuTreasure : MonoBehaviour
{
    [SerializeField] private GameObject GO_BGSelect;
    System.Action actionSelect;


    public void Init(System.Action action)
    {
        actionSelect = action;

    }

    public void Select()
    {
        actionSelect();
        GO_BGSelect.SetActive(true);
    }
    public void UnSelect()
    {
        GO_BGSelect.SetActive(false);
    }

}
