/*
 * Lets the player edit a display name, pick an avatar and a frame, and buy avatars with coins.
 * Start spawns one pooled selector per frame row and per avatar row in GameData into a single
 * shared container. It then loads the saved choices into idAvatar and idFrame and opens the avatar
 * tab. The two tabs are switched by activating one list of items and deactivating the other.
 * Choices stay in idAvatar and idFrame until Done writes them to the save data along with the
 * name, but a purchase made through the confirm panel is saved at once.
 */
using PelreNo;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupProfile : Popup
{
    [SerializeField] private TMP_InputField tMP_InputField;
    [SerializeField] private Image img_Avatar;
    [SerializeField] private Image img_Frame;
    [SerializeField] private GameObject prefab_ItemAvatarSelect;
    [SerializeField] private GameObject prefab_ItemFrameSelect;
    /// <summary>
    /// Filled by Init, which appends to it. Both lists keep references so that SelectTab can show
    /// or hide every item.
    /// </summary>
    [SerializeField] private List<ItemSelectAvatar> itemSelectAvatars = new List<ItemSelectAvatar>();
    [SerializeField] private List<ItemSelectFrame> itemSelectFrames = new List<ItemSelectFrame>();
    /// <summary>
    /// Avatar and frame IDs currently shown. Only Done writes them to the save data, so Close
    /// leaves the saved choices unchanged.
    /// </summary>
    public string idAvatar;
    public string idFrame;
    [Header("Popup Confirm Buy")]
    public string idItemBuy;
    public int price;
    [SerializeField] private GameObject GO_PopupConfirmBuy;
    [SerializeField] private Image imgAvatar;
    [SerializeField] private TextMeshProUGUI txtPrice;
    private bool isSelectAvatar;
    [SerializeField] private Sprite sprSelected;
    [SerializeField] private Sprite sprUnSelect;
    [SerializeField] private Button btnAvatar;
    [SerializeField] private Button btnFrame;
    [SerializeField] private Image imgButtonAvatar;
    [SerializeField] private Image imgButtonFrame;
    [SerializeField] private Transform TF_ParentListItem;
    
    public void Done()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // Copies the name, frame and avatar into the save data and writes it once, then refreshes
        // the home screen profile.
        DataSaveManager.playerSaveData.nameUser = tMP_InputField.text;
        DataSaveManager.playerSaveData.idChosen_frame = idFrame;
        DataSaveManager.playerSaveData.idChosen_avatar = idAvatar;
        DataSaveManager.SavePlayerData();
        Singleton<HomeManager>.Instance.UpdateProfile();
        OnHide();
    }
    private void Start()
    {
        // Init must run before UpdateUI, whose loops refresh the spawned items, and before
        // SelectTab, which toggles them.
        Init();
        idAvatar = DataSaveManager.playerSaveData.idChosen_avatar;
        idFrame = DataSaveManager.playerSaveData.idChosen_frame;
        tMP_InputField.text = DataSaveManager.playerSaveData.nameUser;
        UpdateUI();
        SelectTab(true);
    }
    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // Nothing is saved here; the home profile is only refreshed.
        Singleton<HomeManager>.Instance.UpdateProfile();
        OnHide();
    }
    public void Init()
    {
        // Frames are spawned before avatars, and both go under TF_ParentListItem. Each call
        // appends new items, so calling Init again doubles both lists.
        for (int i = 0; i < Singleton<GameData>.Instance.csvFrameData.Length; i++)
        {
            ItemSelectFrame itemSelectFrame = ObjectPoolingManager.Instance.SpawnPooling(prefab_ItemFrameSelect.name, transform.position).GetComponent<ItemSelectFrame>();
            itemSelectFrame.Init(Singleton<GameData>.Instance.csvFrameData[i].ID, Singleton<GameData>.Instance.csvFrameData[i].IMG_URL);
            itemSelectFrames.Add(itemSelectFrame);
            // The item is parented first and its scale then reset to one, because SetParent keeps
            // world scale by default.
            itemSelectFrame.transform.SetParent(TF_ParentListItem);
            itemSelectFrame.transform.localScale = Vector3.one;
        }
        for (int i = 0; i < Singleton<GameData>.Instance.cSVAvatarDatas.Length; i++)
        {
            ItemSelectAvatar itemSelectAvatar = ObjectPoolingManager.Instance.SpawnPooling(prefab_ItemAvatarSelect.name, transform.position).GetComponent<ItemSelectAvatar>();
            itemSelectAvatar.Init(Singleton<GameData>.Instance.cSVAvatarDatas[i].ID, Singleton<GameData>.Instance.cSVAvatarDatas[i].IMG_URL, Singleton<GameData>.Instance.cSVAvatarDatas[i].PRICE);
            itemSelectAvatars.Add(itemSelectAvatar);
            itemSelectAvatar.transform.SetParent(TF_ParentListItem);
            itemSelectAvatar.transform.localScale = Vector3.one;
        }
    }
    public void ClickBtnAvatar()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        SelectTab(true);
    }
    public void ClickBtnFrame()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        SelectTab(false);
    }
    private void SelectTab(bool isAvatarTab)
    {
        // The button for the open tab is disabled and shows sprSelected. For example, isAvatarTab
        // true disables btnAvatar, enables btnFrame, shows every avatar item and hides every frame
        // item.
        btnAvatar.interactable = !isAvatarTab;
        btnFrame.interactable = isAvatarTab;
        imgButtonAvatar.sprite = isAvatarTab ? sprSelected : sprUnSelect;
        imgButtonFrame.sprite = !isAvatarTab ? sprSelected : sprUnSelect;
        foreach (ItemSelectAvatar item in itemSelectAvatars)
        {
            item.gameObject.SetActive(isAvatarTab);
        }
        foreach (ItemSelectFrame item in itemSelectFrames)
        {
            item.gameObject.SetActive(!isAvatarTab);
        }
    }
    public void OpenPopupBuy(Sprite sprAvatar, int pr, string id)
    {
        // Only fills in and opens the confirm panel; coins are not touched until Buy.
        price = pr;
        idItemBuy = id;
        txtPrice.text = price.ToString();
        imgAvatar.sprite = sprAvatar;
        GO_PopupConfirmBuy.SetActive(true);
    }
    public void Buy()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // With too few coins the confirm panel stays open and the not-enough-coin popup is shown
        // over it.
        if (DataSaveManager.playerSaveData.m_coin >= price)
        {
            DataSaveManager.playerSaveData.m_coin -= price;
            Singleton<FirebaseEventManager>.Instance.Firebase_LogSpend(idItemBuy);
            // The purchase is recorded and saved immediately, and the bought avatar becomes the
            // shown choice. It is written as the chosen avatar only if Done is pressed.
            DataSaveManager.playerSaveData.listIdAvatar.Add(idItemBuy);
            DataSaveManager.SavePlayerData();
            Singleton<CoinManager>.Instance.UpdateUICoin();
            idAvatar = idItemBuy;
            UpdateUIAvatar();
            GO_PopupConfirmBuy.SetActive(false);
        }
        else
        {
            Singleton<HomeManager>.Instance.popupNotEnoughCoin.gameObject.SetActive(true);
        }
    }
    public void ClosePopupBuy()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        GO_PopupConfirmBuy.SetActive(false);
    }
    public void UpdateUIFrame()
    {
        for (int i = 0; i < itemSelectFrames.Count; i++)
        {
            itemSelectFrames[i].UpdateUI();
        }
        // idFrame must match an ID in csvFrameData, because FindIndex returns -1 when nothing
        // matches and the array access then throws IndexOutOfRangeException. The row's IMG_URL is
        // used as the Resources path.
        img_Frame.sprite = Resources.Load<Sprite>(Singleton<GameData>.Instance.csvFrameData[System.Array.FindIndex(Singleton<GameData>.Instance.csvFrameData, 
            (x) => x.ID == idFrame)].IMG_URL);
    }
    public void UpdateUIAvatar()
    {
        for (int i = 0; i < itemSelectAvatars.Count; i++)
        {
            itemSelectAvatars[i].UpdateUI();
        }
        // Same lookup for avatars, so idAvatar must match an ID in cSVAvatarDatas.
        img_Avatar.sprite = Resources.Load<Sprite>(Singleton<GameData>.Instance.cSVAvatarDatas[System.Array.FindIndex(Singleton<GameData>.Instance.cSVAvatarDatas, 
            (x) => x.ID == idAvatar)].IMG_URL);
    }
    public void UpdateUI()
    {
        UpdateUIFrame();
        UpdateUIAvatar();
    }
}
