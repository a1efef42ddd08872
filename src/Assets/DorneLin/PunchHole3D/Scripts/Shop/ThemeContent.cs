/*
 * Builds the theme list once in Start. It walks level data in order and adds one ItemTheme for
 * each theme ID the first time it appears, passing that level's number plus the preview and name
 * found in theme data. A coming-soon entry is appended last.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThemeContent : MonoBehaviour
{
    [SerializeField] private GameObject PrefabItemTheme;
    [SerializeField] private GameObject PrefabComingSoon;
    [SerializeField] private Transform tf_ParentListItemTheme;
    private List<ItemTheme> itemThemes = new List<ItemTheme>();
    void Start()
    {
        CSVThemeData[] cSVThemeData = GameData.Instance.cSVThemeDatas;
        CSVLevelData[] cSVLevelData = GameData.Instance.cSVLevelData;

        foreach (var itemData in cSVLevelData)
        {
            // A result of -1 means the theme is not listed yet. Levels with themes A, A, B yield
            // two items: A gets the first level's number and B the third's.
            if (itemThemes.FindIndex(x => x.IDTheme == itemData.Theme) == -1)
            {
                GameObject go = Instantiate(PrefabItemTheme, transform); // SET UI HERE
                var index = System.Array.FindIndex(cSVThemeData, x => x.ID == itemData.Theme);
                ItemTheme itemTheme =  go.GetComponent<ItemTheme>();
                itemTheme.Init(itemData.Theme, itemData.Level, cSVThemeData[index].URLPreview, cSVThemeData[index].Name);
                itemThemes.Add(itemTheme);
                
                // The item is created under this transform, then moved under the list parent with
                // unit scale.
                itemTheme.gameObject.transform.SetParent(tf_ParentListItemTheme);
                itemTheme.gameObject.transform.localScale = Vector3.one;
            }
        }
        //  ComingSoon:
        Transform tfComingSoon = Instantiate(PrefabComingSoon, transform).GetComponent<Transform>();
        // It is parented after the loop, so it becomes the last child and appears after every
        // theme.
        tfComingSoon.SetParent(tf_ParentListItemTheme);
        tfComingSoon.localScale = Vector3.one;
    }
    
    void OnEnable()
    {
        // Logs a theme-menu visit on every enable.
        FirebaseEventManager.Instance.Firebase_LogMenuClick("Menu_Themes");
    }
}
