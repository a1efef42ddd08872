/*
 * Shows arrow indicators at the screen border that point toward target items outside the camera
 * view. Indicators come from the object pool and are filled from the gameplay item targets, or
 * from BoosterInGameCTL when isOnlineMode is set, with at most 8 at once. While isAvailable is
 * true, each FixedUpdate walks the list, places and rotates indicators whose target is off screen,
 * and hides the rest. An indicator whose target is gone or inactive is despawned, and the list is
 * topped up again. OffIndicator stops the updates and returns every indicator to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OffScreenIndicator : MonoBehaviour
{
    /// <summary>
    /// Pixel margin kept between a clamped indicator and each screen edge.
    /// </summary>
    [SerializeField] private float borderSize = 50f;
    [SerializeField] private Transform TFParent_ListIndicator;
    [SerializeField] private List<Indicator> ListIndicator;
    [SerializeField] Camera mainCamera;
    [SerializeField] private GameObject GO_Indicator;
    [SerializeField] private bool isOnlineMode = false;

    /// <summary>
    /// Gate for FixedUpdate; Start clears it, so no updates happen until it is set true from
    /// outside.
    /// </summary>
    public bool isAvailable;
    // Start is called before the first frame update
    void Start()
    {
        if (mainCamera == null)
            mainCamera = Camera.main;

        isAvailable = false;
    }

    void FixedUpdate()
    {
        if (isAvailable)
            CheckListIndicator();
    }

    public void CheckListIndicator()
    {
        // Walks backwards so RemoveAt inside UpdateIndicator does not shift entries still to be
        // visited; indicators appended by the refill land at higher indices and wait for the next
        // pass.
        for (int i = ListIndicator.Count - 1; i >= 0; i--)
            UpdateIndicator(i);
    }

    public void OffIndicator()
    {
        isAvailable = false;

        // Pooled objects are despawned rather than destroyed, then the list is cleared so a later
        // fill starts from zero.
        foreach (Indicator indicator in ListIndicator)
            ObjectPoolingManager.Instance.DespawnPool(indicator.gameObject);

        ListIndicator.Clear();
    }

    public void InitListIndicator()
    {
        // Starts from the existing count, so repeated calls top the list up to 8 rather than
        // adding 8 more.
        int totalElement = ListIndicator.Count;

        foreach(ItemTarget itemTarget in MainCanvas.Instance.popupGameplay.itemTargets)
        {
            if (totalElement == 8)
                return;
                
            for (int i = 0; i < itemTarget.listTF_Item.Count; i++)
            {

                if (totalElement == 8)
                    break;

                // Skips targets that already have an indicator, so a call after one removal adds
                // only the missing ones.
                if(ListIndicator.FindIndex(x => x.target == itemTarget.listTF_Item[i]) == -1)
                {
                    // Spawns at this object's position, then reparents under the list container
                    // and zeroes the local position.
                    Indicator tempIndicator = ObjectPoolingManager.Instance.SpawnPooling(GO_Indicator.name, transform.position).GetComponent<Indicator>();
                    
                    tempIndicator.Init(itemTarget.listTF_Item[i], itemTarget.img.sprite);
                    tempIndicator.transform.SetParent(TFParent_ListIndicator);
                    tempIndicator.transform.localPosition = Vector3.zero;

                    ListIndicator.Add(tempIndicator);
                    totalElement++;

                }
            }
        }
    }

    /// <summary>
    /// Same fill as InitListIndicator, but reads BoosterInGameCTL's targets and skips null slots in
    /// each listTF_Item.
    /// </summary>
    public void InitListIndicatorOnline()
    {
        int totalElement = ListIndicator.Count;

        foreach (ItemTarget itemTarget in BoosterInGameCTL.Instance.itemTargets)
        {
            if (totalElement == 8)
                return;

            for (int i = 0; i < itemTarget.listTF_Item.Count; i++)
            {
                if (totalElement == 8)
                    break;

                if (itemTarget.listTF_Item[i] == null)
                    continue;

                if (ListIndicator.FindIndex(x => x.target == itemTarget.listTF_Item[i]) == -1)
                {
                    Indicator tempIndicator = ObjectPoolingManager.Instance.SpawnPooling(GO_Indicator.name, transform.position).GetComponent<Indicator>();

                    tempIndicator.Init(itemTarget.listTF_Item[i], itemTarget.img.sprite);
                    tempIndicator.transform.SetParent(TFParent_ListIndicator);
                    tempIndicator.transform.localPosition = Vector3.zero;

                    ListIndicator.Add(tempIndicator);
                    totalElement++;

                }
            }
        }
    }

    void UpdateIndicator(int index)
    {
        // A destroyed or deactivated target frees its slot: the indicator goes back to the pool
        // and the refill may give an untracked target a new one.
        if (ListIndicator[index].target == null || !ListIndicator[index].target.gameObject.activeSelf)
        {
            ObjectPoolingManager.Instance.DespawnPool(ListIndicator[index].gameObject);
            ListIndicator.RemoveAt(index);
            if (isOnlineMode)
                InitListIndicatorOnline();
            else
                InitListIndicator();
            return;
        }

        Vector3 screenPos = mainCamera.WorldToScreenPoint(ListIndicator[index].target.position);

        // A projected point on or past any edge counts as off screen; points strictly inside hide
        // the indicator.
        if (screenPos.x <= 0 || screenPos.x >= Screen.width || screenPos.y <= 0 || screenPos.y >= Screen.height)
        {
            ListIndicator[index].gameObject.SetActive(true);

            // Clamping pins the indicator inside the border: with a 1080-pixel-wide screen and
            // borderSize 50, screenPos.x of -200 becomes 50 and 1500 becomes 1030.
            Vector3 uiPosition = new Vector3(
                Mathf.Clamp(screenPos.x, borderSize, Screen.width - borderSize),
                Mathf.Clamp(screenPos.y, borderSize, Screen.height - borderSize),
                0
            );

            ListIndicator[index].rectIndicator.position = uiPosition;

            // Tính góc hướng đến mục tiêu
            Vector2 direction = (screenPos - ListIndicator[index].rectIndicator.position).normalized;
            // Atan2 measures from +x, and subtracting 90 makes 0 degrees mean straight up; for a
            // target directly left of its clamped spot, direction is (-1, 0), Atan2 gives 180 and
            // the arrow is set to 90.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;

            ListIndicator[index].arrowUI.rotation = Quaternion.Euler(0, 0, angle);
        }
        else
        {
            ListIndicator[index].gameObject.SetActive(false);
        }
    }

}
