/*
 * Drives the online match screen on calls from other code: scores and clock are rewritten on
 * demand, a timed "Start!" message shows, and the result popup opens with the outcome. One tween
 * field, tweenNotification, holds the notification's delayed hide and is killed before any new
 * notification or the popup, so a stale hide can't switch off newer text. Retry requests a rematch
 * and puts the screen into a waiting state; Leave asks the local player object to leave the room.
 */
using DG.Tweening;
using FishNet;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The online level's screen: scores, timer, notifications and the result popup
public class UIRender : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI txtYourScore;
    [SerializeField] private TextMeshProUGUI txtEnemyScore;
    [SerializeField] private TextMeshProUGUI txtTime;
    [SerializeField] private TextMeshProUGUI txtNotification;

    [Header("Result")]
    [SerializeField] private GameObject GO_ResultPopup;
    [SerializeField] private TextMeshProUGUI txtResult;
    [SerializeField] private Button btnRetry;
    [SerializeField] private Button btnLeave;

    private Tween tweenNotification;

    private void Awake()
    {
        // Clearing first leaves exactly one code-added handler per button; RemoveAllListeners does
        // not remove listeners set up in the Inspector.
        btnRetry.onClick.RemoveAllListeners();
        btnRetry.onClick.AddListener(OnRetryClick);
        btnLeave.onClick.RemoveAllListeners();
        btnLeave.onClick.AddListener(OnLeaveClick);

        GO_ResultPopup.SetActive(false);
        txtNotification.gameObject.SetActive(false);
        UpdateScore(0, 0);
    }

    private void OnDestroy()
    {
        tweenNotification?.Kill();
    }

    public void UpdateScore(int yourScore, int enemyScore)
    {
        txtYourScore.text = "Your score: " + yourScore;
        txtEnemyScore.text = "Enemy score: " + enemyScore;
    }

    public void UpdateTimeText(int seconds)
    {
        // Clamped so the clock never shows a negative time; e.g. 125 gives "02:05", -3 gives
        // "00:00", and 6000 gives "100:00", since D2 only pads to at least two digits.
        seconds = Mathf.Max(0, seconds);
        txtTime.text = $"{seconds / 60:D2}:{seconds % 60:D2}";
    }

    public void ShowResultPopup(bool isWinner, bool isDraw)
    {
        tweenNotification?.Kill();
        txtNotification.gameObject.SetActive(false);

        GO_ResultPopup.SetActive(true);
        // Re-enabled because a pending rematch request left Retry disabled in
        // ShowWaitNotification.
        btnRetry.interactable = true;
        // isDraw is tested first, so (true, true) still reads "Draw".
        txtResult.text = isDraw ? "Draw" : (isWinner ? "You Win!" : "You Lose");

        if (Singleton<SoundManager>.Instance && !isDraw)
        {
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(isWinner ? SoundType.UI_Win : SoundType.UI_Lose);
        }
    }

    public void ShowGameStartNotification()
    {
        GO_ResultPopup.SetActive(false);
        btnRetry.interactable = true;
        ShowNotification("Start!", 1.5f);
    }

    public void ShowWaitNotification()
    {
        ShowNotification("Waiting for the other player...", 0);
        btnRetry.interactable = false;
        // After Retry the popup is already open and keeps its result text; only a wait started
        // with the popup closed opens it with "Waiting".
        if (!GO_ResultPopup.activeSelf)
        {
            // No match going: the player can still leave
            GO_ResultPopup.SetActive(true);
            txtResult.text = "Waiting";
        }
    }

    private void ShowNotification(string text, float hideAfter)
    {
        tweenNotification?.Kill();
        txtNotification.text = text;
        txtNotification.gameObject.SetActive(true);
        if (hideAfter > 0)
        {
            tweenNotification = DOVirtual.DelayedCall(hideAfter, () => txtNotification.gameObject.SetActive(false));
        }
    }

    private void OnRetryClick()
    {
        PlayTap();
        if (GameControllerOn.Instance == null || !InstanceFinder.ClientManager.Connection.IsActive)
        {
            return;
        }
        // Both players must ask before the match restarts
        ShowWaitNotification();
        // The wait UI comes first, so Retry is already non-interactable before the RPC goes out
        // and a second tap can't send another request.
        GameControllerOn.Instance.RequestRetryServerRpc(InstanceFinder.ClientManager.Connection);
    }

    private void OnLeaveClick()
    {
        PlayTap();
        PlayerNetwork player = GetLocalPlayer();
        if (player != null)
        {
            GO_ResultPopup.SetActive(false);
            player.LeaveRoomServerRpc(true);
        }
    }

    /// <summary>
    /// Null without an active connection or before the connection has a first object; otherwise the
    /// PlayerNetwork on that object, or null if it has none.
    /// </summary>
    private static PlayerNetwork GetLocalPlayer()
    {
        var conn = InstanceFinder.ClientManager.Connection;
        if (conn == null || !conn.IsActive || conn.FirstObject == null)
        {
            return null;
        }
        return conn.FirstObject.GetComponent<PlayerNetwork>();
    }

    private static void PlayTap()
    {
        if (Singleton<SoundManager>.Instance)
        {
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        }
    }
}
