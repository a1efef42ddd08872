/*
 * Shows the player's saved coin total and launches the fly-to-bar coin animation. SpawnCoin starts
 * a coroutine that spawns CoinFly objects from the pool one by one, and each coin refreshes the
 * text through UpdateUICoin when it lands. One overload uses the inspector spawn and target
 * points, the other takes them as arguments.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CoinManager : Singleton<CoinManager>
{
    [SerializeField] private GameObject GO_CoinBar;
    [SerializeField] private GameObject prefabCoin;

    public RectTransform tfSpawnCoin, tfTargetCoinFly;
    public TextMeshProUGUI txtCoin;

    void Start()
    {
        // The text is filled once here, then again by each landing coin.
        UpdateUICoin();
    }

    public void SpawnCoin(int amount)
    {
        StartCoroutine(SpawnCoinCoroutine(amount));
    }

    IEnumerator SpawnCoinCoroutine(int amount)
    {
        // The count is clamped to 0..10, so 25 sends 10 coins and -3 sends none; the coins only
        // decorate the change and do not add to the total.
        if (amount <= 0)
        {
            amount = 0;
        }
        else if (amount > 10)
        {
            amount = 10;
        }

        for (int i = 0; i < amount; i++)
        {
            // The pool key is the prefab's name, which must match a prefab registered in
            // ObjectPoolingManager.
            ObjectPoolingManager.Instance.SpawnPooling(prefabCoin.name, tfSpawnCoin.position, Quaternion.identity)
                .GetComponent<CoinFly>().Move(tfSpawnCoin, tfTargetCoinFly);

            // Spacing of 0.05 s means 10 coins leave over 0.45 s.
            yield return new WaitForSeconds(.05f);
        }
    }


    public void SpawnCoin(int amount, RectTransform tfSpawn, RectTransform tfTarget)
    {
        StartCoroutine(SpawnCoinCoroutine(amount, tfSpawn, tfTarget));
    }


    /// <summary>
    /// Same clamp and stagger as the other overload, but the coins start under tfSpawn and fly to
    /// tfTarget.
    /// </summary>
    IEnumerator SpawnCoinCoroutine(int amount, RectTransform tfSpawn, RectTransform tfTarget)
    {
        if (amount <= 0)
        {
            amount = 0;
        }
        else if (amount > 10)
        {
            amount = 10;
        }

        for (int i = 0; i < amount; i++)
        {
            ObjectPoolingManager.Instance.SpawnPooling(prefabCoin.name, tfSpawn.position, Quaternion.identity)
                .GetComponent<CoinFly>().Move(tfSpawn, tfTarget);

            yield return new WaitForSeconds(.05f);
        }
    }


    public void ActiveCoinBar(bool active)
    {
        GO_CoinBar.SetActive(active);
    }

    public void UpdateUICoin()
    {
        txtCoin.text = DataSaveManager.playerSaveData.m_coin.ToString();
    }
}
