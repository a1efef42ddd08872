/*
 * Builds and runs one level against a bot. Start waits 0.5 s, then InitGrid loads the map JSON
 * through Addressables and spawns its tiles from the pool. It then chains into LoadLevel, which
 * spawns the scored items, registers target items with the gameplay popup and totals `maxScore`.
 * It also builds the nav mesh and applies the selected boosters, and play begins after further
 * delays. While both `isPlaying` and `isCountingTime` are true, FixedUpdate refreshes the shared
 * countdown and ends the round on time-out. The round also ends when the combined scores reach
 * `maxScore`, and WinGame and LoseGame act only while `isPlaying` is still set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Unity.AI.Navigation;

public class GameController : Singleton<GameController>
{
    [SerializeField]
    private Transform TF_ListItem, TF_ListTileMap;

    [SerializeField]
    private NavMeshSurface navMeshSurface;

    public bool isPlaying;
    public bool isCountingTime;    //determine time countdown
    public bool isUseBoosterUpSize;
    public bool isPausing;

    public HoleController holeController;
    public HoleController botController;

    /// <summary>
    /// The single timer behind the UI, pause/resume, revive and boosters; it is persisted under the
    /// "LevelTimer" key.
    /// </summary>
    CountdownTimer countdownTimer = new CountdownTimer();

    /// <summary>
    /// Collects every spawned scoring item, and is later handed to the bot as its target list.
    /// </summary>
    public List<Transform> listTF = new List<Transform>();
    /// <summary>
    /// Each spawned item position adds 10, so the maximum equals the total points available to
    /// player and bot together.
    /// </summary>
    int maxScore = 0;
    public int currentScore = 0, botScore = 0;

    void Start()
    {
        isPlaying = false;
        Singleton<GameData>.Instance.isWin = false;
        isCountingTime = false;
        Singleton<GameData>.Instance.m_coinBonusLevel = 0;
        Singleton<MainCanvas>.Instance.popupGameplay.SetActiveBtnSetting(false);

        DOVirtual.DelayedCall(0.5f, () =>
        {
            StartCoroutine(InitGrid());
        });
    }

    IEnumerator InitGrid()
    {
        Singleton<GameData>.Instance.m_currentLevel = Singleton<GameData>.Instance.GetLevel();

        string mapKey = Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].URLMap;
        AsyncOperationHandle<TextAsset> mapHandle = Addressables.LoadAssetAsync<TextAsset>(mapKey);
        yield return mapHandle;

        // On failure nothing is spawned and LoadLevel never runs, so `isPlaying` stays false and
        // the timer never starts.
        if (mapHandle.Status != AsyncOperationStatus.Succeeded)
        {
            Debug.LogError("[Addressables] Load map JSON failed: " + mapKey);
            Addressables.Release(mapHandle);
            yield break;
        }

        // The JSON text is read before the handle is released.
        MapData mapData = JsonUtility.FromJson<MapData>(mapHandle.Result.text);
        Addressables.Release(mapHandle);

        foreach (var tileData in mapData.tiles)
        {
            foreach (var pos in tileData.posObject)
            {
                ItemGridController item = ObjectPoolingManager.Instance.SpawnPooling(tileData.name, pos.position).GetComponent<ItemGridController>();
                item.Init(pos.scale, pos.rotation);
                item.transform.SetParent(TF_ListTileMap);
            }
        }

        yield return StartCoroutine(LoadLevel());
    }

    IEnumerator LoadLevel()
    {
        maxScore = 0;
        currentScore = 0;

        string levelKey = Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].URLLevel;
        AsyncOperationHandle<TextAsset> levelHandle = Addressables.LoadAssetAsync<TextAsset>(levelKey);
        yield return levelHandle;

        if (levelHandle.Status != AsyncOperationStatus.Succeeded)
        {
            Debug.LogError("[Addressables] Load level JSON failed: " + levelKey);
            Addressables.Release(levelHandle);
            yield break;
        }

        LevelData levelData = JsonUtility.FromJson<LevelData>(levelHandle.Result.text);
        Addressables.Release(levelHandle);

        foreach (var obj in levelData.objects)
        {
            // -1 marks an item that is not a level target; otherwise it is the item's index in the
            // popup's target list.
            int itemTargetIndex = -1;

            if (levelData.listIdObjectTarget.Contains(obj.name))
            {
                Singleton<MainCanvas>.Instance.popupGameplay.CreateItemTargetLevel(obj.name);
                itemTargetIndex = Singleton<MainCanvas>.Instance.popupGameplay.itemTargets.FindIndex(x => x.m_ID == obj.name);
            }

            foreach (var pos in obj.posObject)
            {
                // For example, two objects with three positions each give a `maxScore` of 60.
                maxScore += 10;

                ItemController item = ObjectPoolingManager.Instance.SpawnPooling(obj.name, pos.position).GetComponent<ItemController>();
                listTF.Add(item.transform);
                if (itemTargetIndex != -1)
                {
                    Singleton<MainCanvas>.Instance.popupGameplay.itemTargets[itemTargetIndex].listTF_Item.Add(item.transform);
                    Singleton<MainCanvas>.Instance.popupGameplay.itemTargets[itemTargetIndex].UpdateUI();
                    item.Init(pos.scale, pos.exp, pos.rotation, itemTargetIndex);
                }
                else
                {
                    item.Init(pos.scale, pos.exp, pos.rotation, -1);
                }

                item.transform.SetParent(TF_ListItem);
            }
        }

        // Built only after all tiles and items have been placed.
        if (navMeshSurface)
        {
            navMeshSurface.BuildNavMesh();
        }

        // This shows the full time before play begins; the timer is started again when play
        // actually begins, so the booster delays use none of it.
        SetDateTimeStart();
        HandleSelectedBoosters();
    }

    public void CheckScoreEndGame()
    {
        // For example, with `maxScore` 60, player 35 and bot 25, the sum reaches 60 and the round
        // ends in a win.
        if (currentScore + botScore >= maxScore)
        {
            isCountingTime = false;
            ShowResult();
        }
    }

    void ShowResult()
    {
        // A tie goes to LoseGame, which tells the lose popup whether the scores were equal.
        if (currentScore > botScore)
        {
            WinGame();
        }
        else
        {
            LoseGame();
        }
    }

    void HandleSelectedBoosters()
    {
        // Runs 1.5 s after loading. Each selected booster is used once, and both selections are
        // cleared afterwards.
        DOVirtual.DelayedCall(1.5f, () =>
        {
            if (Singleton<GameData>.Instance.isSelectBooster_1)
            {
                Singleton<FirebaseEventManager>.Instance.game_Event.booster_Flash++;
                holeController.Flash();
                DataSaveManager.playerSaveData.m_flash--;
                DataSaveManager.dailyRewardSaveData.Today_UseFlash++;
            }
            if (Singleton<GameData>.Instance.isSelectBooster_2)
            {
                Singleton<FirebaseEventManager>.Instance.game_Event.booster_AddTime++;
                DataSaveManager.playerSaveData.m_addtime--;
                DataSaveManager.dailyRewardSaveData.Today_UseAddTime++;
                // Drops the add-time pickup 1 unit along x and 5 units above the hole, at a random
                // z within ±1 of it.
                ObjectPoolingManager.Instance.SpawnPooling("Booster_AddTime", new Vector3(holeController.transform.position.x + 1f, holeController.transform.position.y + 5, UnityEngine.Random.Range(holeController.transform.position.z - 1f, holeController.transform.position.z + 1f)));
            }

            DataSaveManager.SaveDailyRewardData();
            holeController.UpSize();

            if (botController)
            {
                botController.UpSize();
                botController.SetTargetListForBot(listTF);
            }

            DataSaveManager.SavePlayerData();

            Singleton<GameData>.Instance.isSelectBooster_1 = false;
            Singleton<GameData>.Instance.isSelectBooster_2 = false;

            // After a further 2.5 s the countdown restarts from full and both flags turn on, so
            // FixedUpdate begins ticking.
            DOVirtual.DelayedCall(2.5f, () =>
            {
                Singleton<SoundManager>.Instance.StopMusic();
                Singleton<SoundManager>.Instance.PlayBackgroundMusic(SoundType.BGM_Play);
                isCountingTime = isPlaying = true;
                Singleton<SoundManager>.Instance.PlaySoundOneShot(SoundType.LetGo);
                SetDateTimeStart();
                Singleton<MainCanvas>.Instance.popupGameplay.SetActiveBtnSetting(true);
                Singleton<MainCanvas>.Instance.popupGameplay.CheckToShowTutorials();
            });
        });
    }

    public void SetDateTimeStart()
    {
        // 0.5 minutes is 30 seconds, shown as "00:30".
        float timeInMinutes = 0.5f;

        countdownTimer.Start(timeInMinutes);
        countdownTimer.Save("LevelTimer");

        UpdateUITimer();
    }

    void UpdateUITimer()
    {
        TimeSpan time = countdownTimer.GetTimeLeft();
        // Only minutes and seconds are shown, so 90 s left reads "01:30".
        Singleton<MainCanvas>.Instance.popupGameplay.UpdateUITime($"{time.Minutes:D2}:{time.Seconds:D2}");
    }

    void FixedUpdate()
    {
        if (isPlaying && isCountingTime)
        {
            UpdateUITimer();

            // ShowResult may be reached on several steps, but WinGame and LoseGame both clear
            // `isPlaying`, which stops this block on the next step.
            if (countdownTimer.IsTimeUp())
            {
                ShowResult();
            }
        }
    }

    public void Revive()
    {
        // Restarts the timer with a fresh 90 seconds instead of adding to what was left.
        countdownTimer.Start(1.5f);
        UpdateUITimer();
        isPlaying = isCountingTime = true;
    }

    public void OnPauseGame()
    {
        countdownTimer.Pause();
        isCountingTime = isPlaying = false;
    }

    public void OnPauseTime()
    {
        // Unlike OnPauseGame, this leaves `isPlaying` true, so a win or loss can still be
        // triggered while the clock is frozen.
        countdownTimer.Pause();
        isCountingTime = false;
    }

    public void OnResume()
    {
        // Resume moves the timer's start forward by the paused span, so the paused time is not
        // counted. If the timer was not paused it changes nothing, but the flags are still set.
        countdownTimer.Resume();
        isCountingTime = isPlaying = true;
    }

    public void WinGame()
    {
        if (isPlaying)
        {
            // This is cleared first, so later calls from FixedUpdate or CheckScoreEndGame do
            // nothing.
            isPlaying = false;
            Singleton<GameData>.Instance.isWin = true;
            Singleton<GameData>.Instance.m_coinBonusLevel = Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].Coin;
            Singleton<GameData>.Instance.m_currentLevel++;
            Singleton<GameData>.Instance.m_levelPass++;
            DataSaveManager.playerSaveData.m_level++;
            DataSaveManager.playerSaveData.m_levelPiggyPack++;
            DataSaveManager.dailyRewardSaveData.Today_Win++;
            DataSaveManager.SavePlayerData();
            DataSaveManager.SaveDailyRewardData();
            holeController.EndGame();
            DOVirtual.DelayedCall(1.5f, () =>
            {
                // The timer is not paused, so after this 1.5 s delay the time shown is about 1.5 s
                // lower than at the moment of winning.
                TimeSpan time = countdownTimer.GetTimeLeft();
                Singleton<MainCanvas>.Instance.popupWin.gameObject.SetActive(true);
                Singleton<MainCanvas>.Instance.popupWin.OpenPopup(maxScore, currentScore, $"{time.Minutes:D2}:{time.Seconds:D2}");
            });
        }
    }

    public void LoseGame()
    {
        if (isPlaying)
        {
            isPlaying = isCountingTime = false;
            // A life is taken only when lives are not infinite. When the pre-decrement brings the
            // count to 4 (from 5), the current time is stored as a string.
            if (!DataSaveManager.playerSaveData.isInfinityLife && --DataSaveManager.playerSaveData.m_life == 4)
            {
                DataSaveManager.playerSaveData.m_dateTimebonusLife = DateTime.Now.ToString();
            }
            DataSaveManager.SavePlayerData();
            Singleton<MainCanvas>.Instance.popupLose.gameObject.SetActive(true);
            Singleton<MainCanvas>.Instance.popupLose.OpenPopup(currentScore == botScore);
        }
    }

    public void AddTime(float seconds)
    {
        // Extends the total duration, so this works whether or not the timer is paused.
        countdownTimer.AddTime(seconds);
    }

    public void ReturnTimeToBooster(float time)
    {
        holeController.ReturnTimeBooster(time);
    }

    public void ResumeLevelFromSaved()
    {
        // Load rebuilds elapsed time from the saved wall-clock start, so time that passed
        // meanwhile still counts. If the key is missing, the previous timer state is kept, though
        // the flags are still set.
        countdownTimer.Load("LevelTimer");
        isPlaying = isCountingTime = true;
        UpdateUITimer();
    }
}
