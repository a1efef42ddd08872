/*
 * Shows a map theme entry. It loads the same sprite into the normal and locked images and shows
 * the lock only while the next level (saved level plus one) is below the unlock level. For
 * example, saved level 9 already unlocks a level-10 theme.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemTheme : MonoBehaviour
{
    public string IDTheme;
    [SerializeField] GameObject GO_Lock;
    [SerializeField] Image imgMap, imgMapLock;
    [SerializeField] private TextMeshProUGUI txtNameMap, txtLockText;
    

    public void Init(string id, int levelUnlock, string ID_Spr, string nameMap)
    {
        IDTheme = id;
        txtLockText.text = "Unlocks at level " + levelUnlock;
        SpriteLoader.LoadSpriteAsync(ID_Spr, imgMap).Forget();
        SpriteLoader.LoadSpriteAsync(ID_Spr, imgMapLock).Forget();
        txtNameMap.text = nameMap;
        if (DataSaveManager.playerSaveData.m_level + 1 >= levelUnlock)
        {
            GO_Lock.SetActive(false);
        }
        else
        {
            GO_Lock.SetActive(true);
        }
    }
}
