/*
 * Builds the garden list from the GameData garden table. Each entry missing from the player's
 * saved garden data becomes a purchasable menu row, and each saved one becomes an owned item with
 * a claim timer. FixedUpdate ticks only the owned items.
 */
using System.Collections.Generic;
using UnityEngine;

public class GardenContent : MonoBehaviour
{
    public GameObject GO_ItemGardenMenu;
    public GameObject GO_ItemGarden;
    public List<Transform> tfItemGardens;
    public Transform TF_ListLevelItem;
    public List<ItemGardenMenu> itemGardenMenus = new List<ItemGardenMenu>();
    public List<ItemGarden> itemGardens = new List<ItemGarden>();
    void Start()
    {
        foreach (var _CSVItemGarden in Singleton<GameData>.Instance.cSVItemGardens)
        {
            // FindIndex returns -1 when no saved entry has this id.
            if (DataSaveManager.playerSaveData.listItemGardenData.FindIndex(x => x.id == _CSVItemGarden.ID) == -1)
            {
                ItemGardenMenu item = Instantiate(GO_ItemGardenMenu, this.transform).GetComponent<ItemGardenMenu>();
                // Created under this object, then moved under TF_ListLevelItem; scale is reset
                // because SetParent keeps world scale by default.
                item.gameObject.transform.SetParent(TF_ListLevelItem);
                item.gameObject.transform.localScale = Vector3.one;
                item.Init(_CSVItemGarden.ID, _CSVItemGarden.PRICE, _CSVItemGarden.LEVEL_UNLOCK, _CSVItemGarden.NAME_ITEM, _CSVItemGarden.IMG_URL);
                itemGardenMenus.Add(item);
            }
            else
            {
                ItemGarden item = Instantiate(GO_ItemGarden, this.transform).GetComponent<ItemGarden>();
                item.gameObject.transform.SetParent(TF_ListLevelItem);
                item.gameObject.transform.localScale = Vector3.one;
                // The sprite is loaded from Resources by IMG_URL, and the saved dateTimeClaim
                // seeds the item's claim timer.
                item.Init(_CSVItemGarden.ID, Resources.Load<Sprite>(_CSVItemGarden.IMG_URL), _CSVItemGarden.COIN_BONUS, DataSaveManager.playerSaveData.listItemGardenData.Find(x => x.id == _CSVItemGarden.ID).dateTimeClaim);
                itemGardens.Add(item);
            }
        }
    }
    void OnEnable()
    {
        // Logged each time the panel is enabled, not once.
        Singleton<FirebaseEventManager>.Instance.Firebase_LogMenuClick("Menu_Garden");
    }
    void FixedUpdate()
    {
        // Only items added to itemGardens are ticked.
        foreach (var item in itemGardens)
            item.UpdateTimetoClaim();
    }




}
