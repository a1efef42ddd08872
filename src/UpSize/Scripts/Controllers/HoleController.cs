/*
 * Drives a hole that moves, eats items and grows. The player's joystick steers it, or, when isBot
 * is set, a NavMeshAgent that picks targets from a list according to difficulty. While the game
 * controller reports playing and the hole is not stunned, FixedUpdate smooths the direction and
 * turns the skin toward it. It then moves the hole by CharacterController, or copies the agent's
 * nextPosition for a bot. Eating adds the item's exp and 10 points of score, and levels up once
 * exp reaches the current size's threshold. Boosters record a flag and a start time, which
 * CheckBooster polls for the player each physics step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class HoleController : MonoBehaviour
{
    [Header("Move")]
    FloatingJoystick floatingJoystick;

    [Header("Is Bot?")]
    public bool isBot;

    [Header("Level Upgrade")]
    [SerializeField] Slider sliderLevel;
    /// <summary>
    /// Index into the hole data table for the current level; reset to 0 in OnEnable and raised by
    /// one in UpSize.
    /// </summary>
    int m_currentSize;
    /// <summary>
    /// Exp gathered toward the next level; OnTriggerEnter adds to it and UpSize resets it to 0.
    /// </summary>
    public int m_currentExp;
    /// <summary>
    /// Running slider tween, killed before each new one so two tweens never drive the slider at
    /// once.
    /// </summary>
    Tween tweenSlider;

    [SerializeField] CharacterController characterController;

    [SerializeField] ParticleSystem VFX_Flash;
    [SerializeField] ParticleSystem VFX_AddTime;
    [SerializeField] ParticleSystem VFX_LevelUp;
    [SerializeField] ParticleSystem VFX_BoosterMagnet;
    [SerializeField] ParticleSystem VFX_BoosterUpSize;
    [SerializeField] ParticleSystem VFX_BoosterFreeze;
    [SerializeField] ParticleSystem VFX_StunByBomb;
    [SerializeField] TextMeshProUGUI txtSize;
    [SerializeField] Slider sliderStun;
    [SerializeField] TextMeshProUGUI txttimeStun;
    [SerializeField] LayerMask layerItem;
    [SerializeField] ParticleSystem VFX_EndGame;
    /// <summary>
    /// Uniform scale the hole settles at: the table scale for the current size, plus 0.5 while the
    /// size booster is active.
    /// </summary>
    public float m_scale;
    /// <summary>
    /// Each booster pairs a flag with a wall-clock start time; TimeUntilReset compares start plus
    /// duration against DateTime.Now.
    /// </summary>
    public bool isMagnet;
    [SerializeField] Transform tf_Hole;
    DateTime dateTimeStart_Magnet;
    public bool isUpSize;
    DateTime dateTimeStart_UpSize;
    public bool isIndicator;
    DateTime dateTimeStart_Indicator;
    public bool isFreeze;
    DateTime dateTimeStart_Freeze;
    public bool isFlash;
    DateTime dateTimeStart_Flash;
    float m_speed;
    /// <summary>
    /// Set by StunByBomb and cleared when its tween completes; while true, FixedUpdate skips
    /// movement and stops a bot's agent.
    /// </summary>
    bool isStun;
    [SerializeField] Animator animHoleEating;
    [SerializeField] Transform TF_Skin;


    [SerializeField] Transform target;
    [SerializeField] NavMeshAgent agent;
    public bool isCollisingWithHole;
    public BotDifficulty botDifficulty;

    /// <summary>
    /// Stun countdown tween, killed before a restart so a second bomb resets the timer instead of
    /// adding a second tween.
    /// </summary>
    Tween tweenStun;




    /// <summary>
    /// Finds the skin entry whose ID matches the saved choice and instantiates its prefab from
    /// Resources; if no ID matches, FindIndex returns -1 and the array index throws.
    /// </summary>
    private void Start()
    {
        floatingJoystick = GameObject.FindFirstObjectByType<FloatingJoystick>();
        //Init Skin
        int _index = Array.FindIndex(Singleton<GameData>.Instance.cSVSkinHoles, x => x.ID == DataSaveManager.playerSaveData.idChosen_skinhole);
        // Created under this transform, then reparented under TF_Skin at zero offset and unit
        // scale so that rotating TF_Skin in FixedUpdate turns the skin.
        var skin = Instantiate(Resources.Load<GameObject>(Singleton<GameData>.Instance.cSVSkinHoles[_index].URL_Prefab), transform);
        skin.transform.SetParent(TF_Skin);
        skin.transform.localPosition = Vector3.zero;
        skin.transform.localScale = Vector3.one;

        if (isBot)
        {
            agent = GetComponent<NavMeshAgent>();
            agent.updateRotation = false; // Tắt chế độ tự xoay của NavMeshAgent

            if (agent && target)
            {
                agent.SetDestination(target.position);
            }

            // Difficulty persists in PlayerPrefs; the first run stores Easy so later runs read the
            // same value.
            if (PlayerPrefs.HasKey("BotDifficulty"))
            {
                botDifficulty = (BotDifficulty)PlayerPrefs.GetInt("BotDifficulty");
            }
            else
            {
                botDifficulty = BotDifficulty.Easy;
                PlayerPrefs.SetInt("BotDifficulty", (int)botDifficulty);
            }

            // Must follow the botDifficulty assignment, since speed multiplier and smoothing time
            // are chosen from it.
            ConfigureBotDifficulty();
        }
    }

    /// <summary>
    /// Scales a bot's agent speed relative to m_speed; stays 1 unless ConfigureBotDifficulty runs.
    /// </summary>
    private float multiplierSpeed = 1f;


    /// <summary>
    /// Candidate items for a bot, kept to active entries by SetTargetListForBot and filtered again
    /// each time UpdateBotTarget picks.
    /// </summary>
    [SerializeField] List<Transform> listItemTF = new List<Transform>();

    /// <summary>
    /// Smoothed heading; it and directionVelocity carry SmoothDamp's state between physics steps.
    /// </summary>
    Vector3 currentDirection = Vector3.zero;
    public float directionSmoothTime = 0.8f; // Thời gian để bot đổi hướng mượt hơn
    Vector3 directionVelocity = Vector3.zero;

    /// <summary>
    /// Harder bots move faster and turn with less smoothing: Easy 0.9x and 0.5 s, Medium 1x and 0.3
    /// s, Hard 1.05x and 0.1 s. Any other value keeps the field defaults of 1 and 0.8.
    /// </summary>
    private void ConfigureBotDifficulty()
    {
        switch (botDifficulty)
        {
            case BotDifficulty.Easy:
                multiplierSpeed = 0.9f;

                directionSmoothTime = 0.5f;
                break;

            case BotDifficulty.Medium:
                multiplierSpeed = 1f;

                directionSmoothTime = 0.3f;
                break;

            case BotDifficulty.Hard:
                multiplierSpeed = 1.05f;
                directionSmoothTime = 0.1f;
                break;
        }
    }

    /// <summary>
    /// Resets the size index and stun state and hides the end-game effect each time the hole is
    /// enabled.
    /// </summary>
    private void OnEnable()
    {
        m_currentSize = 0;
        isStun = false;
        VFX_EndGame.gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        // Outside play, a bot's agent is stopped, and only when it is on a NavMesh.
        if (Singleton<GameController>.Instance.isPlaying)
        {
            if (!isStun)
            {
                Vector3 _dir = Vector3.zero;

                if (!isBot)
                {
                    _dir = new(floatingJoystick.Direction.x, 0, floatingJoystick.Direction.y);
                }
                else
                {
                    if (agent)
                    {
                        // Restarts an agent that a stun or the non-playing branch stopped, before
                        // choosing a target.
                        if (agent.isStopped == true)
                        {
                            agent.isStopped = false;
                        }

                        UpdateBotTarget();

                        // Direction follows the agent's actual velocity flattened to XZ; without a
                        // path the input stays zero and the smoothed heading decays toward zero.
                        if (agent.hasPath)
                        {
                            _dir = new(agent.velocity.normalized.x, 0, agent.velocity.normalized.z);
                        }
                    }


                }

                // Áp dụng SmoothDamp để đổi hướng mượt hơn
                currentDirection = Vector3.SmoothDamp(currentDirection, _dir, ref directionVelocity, directionSmoothTime);

                // Skipped once the smoothed direction is exactly zero, because LookRotation needs
                // a non-zero vector.
                if (currentDirection != Vector3.zero)
                {
                    Quaternion rotate = Quaternion.LookRotation(currentDirection, Vector3.up);
                    // Turns the skin at most 360 degrees per second toward the heading.
                    TF_Skin.rotation = Quaternion.RotateTowards(TF_Skin.rotation, rotate, 360 * Time.deltaTime);

                    if (!isBot)
                    {
                        // Distance scales with the smoothed vector's length, so the hole eases in
                        // and out of motion rather than jumping to full speed.
                        characterController.Move(currentDirection * m_speed * Time.deltaTime);
                    }
                    else
                    {
                        // The agent decides where the bot goes; the smoothed direction only steers
                        // the skin and gates this copy.
                        transform.position = agent.nextPosition;
                    }

                }

            }
            else
            {
                if (isBot)
                {
                    if (agent)
                    {
                        agent.isStopped = true;
                    }
                }
            }

            if (!isBot)
            {
                // Booster timers are not polled for a bot.
                CheckBooster();
            }
        }
        else
        {
            if (isBot)
            {
                if (agent && agent.isOnNavMesh)
                {
                    agent.isStopped = true;
                }
            }
        }




    }

    /// <summary>
    /// Replaces the bot's candidates with the active, non-null entries of listItem and reapplies
    /// agent speed. A null or empty list leaves both the previous candidates and the speed
    /// unchanged.
    /// </summary>
    public void SetTargetListForBot(List<Transform> listItem)
    {
        if (listItem == null || listItem.Count == 0)
        {
            return;
        }
        listItemTF = new List<Transform>();

        foreach (Transform item in listItem)
        {
            if (item != null && item.gameObject.activeSelf == true)
            {
                listItemTF.Add(item);
            }
        }
        if (agent) agent.speed = m_speed * multiplierSpeed;
    }

    /// <summary>
    /// Runs every physics step for a bot. It keeps heading to the current target while that target
    /// is active and not yet reached. Otherwise it picks a new target by difficulty and sets the
    /// destination at y = 0.
    /// </summary>
    private void UpdateBotTarget()
    {
        if (!isBot || !agent || listItemTF == null || listItemTF.Count == 0)
        {
            return;
        }

        // Nếu bot vẫn đang đi đến target và target chưa bị tiêu diệt
        if (target != null && target.gameObject.activeSelf == true && !agent.pathPending && agent.remainingDistance > agent.stoppingDistance)
        {
            // Không thay đổi điểm đến
            agent.SetDestination(new(target.position.x, 0, target.position.z));
            return;
        }

        // Cleared before picking, so a failed pick leaves no destination and the bot halted.
        target = null;


        // Filtered again because items may have been eaten or despawned since the list was set.
        List<Transform> list = listItemTF.FindAll(item => item != null && item.gameObject.activeSelf == true);

        if (list.Count == 0)
        {
            // With no active item left the bot stands still until SetTargetListForBot or UpSize
            // sets speed again.
            agent.speed = 0;
            return;
        }

        switch (botDifficulty)
        {
            case BotDifficulty.Easy:
                // Each step that needs a new target draws again. A pause sets speed to 0 until a
                // delayed call restores it 1 s later, even if a target is picked meanwhile.
                if (UnityEngine.Random.value < 0.15f) // 15% cơ hội bot dừng lại
                {
                    agent.speed = 0;
                    DOVirtual.DelayedCall(1f, () =>
                    {
                        agent.speed = m_speed * multiplierSpeed;
                    });
                    return;
                }
                Transform best = null;
                int minTargets = int.MaxValue;
                float radius = 10;

                // Among items within 10 units, takes the one with the fewest other items within 5
                // units, and the first found on ties. For example, neighbour counts of 3, 0 and 2
                // choose the item with 0.
                foreach (Transform item in list)
                {
                    if (Vector3.Distance(transform.position, item.position) < radius)
                    {
                        int count = list.Count(i => i != item && Vector3.Distance(i.position, item.position) < 5f);

                        if (count < minTargets)
                        {
                            minTargets = count;
                            best = item;
                        }
                    }
                }

                if (best == null) // Nếu không tìm thấy, chọn ngẫu nhiên
                    best = list[UnityEngine.Random.Range(0, list.Count)];

                target = best;
                break;

            case BotDifficulty.Medium:
                Transform nearTarget = null;
                Transform secondNearTarget = null;
                float minDistance = float.PositiveInfinity;
                float secondMinDistance = float.PositiveInfinity;

                // Single pass keeps the nearest and second nearest, with the old nearest shifting
                // to second. Distances 4, 2, 3 give nearest 2 and second 3.
                foreach (Transform item in list)
                {
                    float dis = Vector3.Distance(transform.position, item.position);

                    if (dis < minDistance)
                    {
                        secondMinDistance = minDistance;
                        secondNearTarget = nearTarget;

                        minDistance = dis;
                        nearTarget = item;
                    }
                    else if (dis < secondMinDistance)
                    {
                        secondMinDistance = dis;
                        secondNearTarget = item;
                    }
                }

                // With only one item, secondNearTarget stays null and the nearest is used.
                if (UnityEngine.Random.value < 0.2f && secondNearTarget != null) // 20% chọn target gần thứ 2
                {
                    target = secondNearTarget;
                    break;
                }

                target = nearTarget;
                break;

            case BotDifficulty.Hard:
                Transform bestTarget = null;
                float minCost = float.PositiveInfinity;

                // The game controller's hole position is used to penalise items close to it.
                Vector3 holePos = Singleton<GameController>.Instance.holeController.transform.position;

                foreach (Transform item in list)
                {
                    float dis = Vector3.Distance(transform.position, item.position);
                    float disToHole = Vector3.Distance(holePos, item.position);
                    // Cost starts at distance, adds 10 when that hole is within 3 units of the
                    // item, and subtracts 2 per item within 5 units, the item itself included. For
                    // example, 6 units away with 3 items nearby and the hole far off gives 6 - 6 =
                    // 0.
                    float cost = dis;

                    // Tăng điểm phạt nếu Hole Player có thể ăn item này
                    if (disToHole < 3f) // Nếu hole player ở gần
                    {
                        cost += 10; // Cộng điểm phạt cho target này
                    }

                    int surroundingItems = list.Count(i => Vector3.Distance(i.position, item.position) < 5f);
                    cost -= surroundingItems * 2;

                    if (cost < minCost)
                    {
                        minCost = cost;
                        bestTarget = item;
                    }
                }

                target = bestTarget;
                break;
        }

        if (target != null)
        {
            agent.SetDestination(new(target.position.x, 0, target.position.z));
        }
        else
        {
            // Nếu không tìm thấy target hợp lý, đặt bot dừng lại
            agent.speed = 0;
        }
    }

    /// <summary>
    /// Animates the slider to the new exp over 0.3 s and levels up once exp reaches the current
    /// threshold. At most one level is gained per call, and exp above the threshold is discarded
    /// because UpSize sets it to 0.
    /// </summary>
    void CheckSize()
    {
        tweenSlider.Kill();
        tweenSlider = sliderLevel.DOValue(m_currentExp, 0.3f);
        if (m_currentExp >= Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize)
        {
            UpSize();
        }
    }

    /// <summary>
    /// Recomputes m_scale from the current size entry, adding 0.5 while the booster is on; a table
    /// scale of 1.5 gives 2.0. It must run after m_currentSize or isUpSize changes.
    /// </summary>
    private void CheckUseBoosterSize()
    {
        if (isUpSize)
        {
            m_scale = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale + 0.5f;
        }
        else
        {
            m_scale = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale;
        }
    }

    /// <summary>
    /// Increments the index first, then reads scale, threshold and speed from the new entry, so
    /// that entry must exist in the table. The camera gets the table scale without the booster
    /// bonus, and after 0.1 s the hole pops to 1.2x and back.
    /// </summary>
    public void UpSize()
    {
        VFX_LevelUp.Clear();
        VFX_LevelUp.Play();
        m_currentSize++;
        CheckUseBoosterSize();

        m_currentExp = 0;
        tweenSlider.Kill();
        sliderLevel.maxValue = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize;
        m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed;
        // Set directly after killing the tween, so the slider jumps to empty instead of animating
        // down.
        sliderLevel.value = m_currentExp;

        if (isBot && agent)
        {
            agent.speed = m_speed * multiplierSpeed;
        }

        Singleton<CameraController>.Instance.SetOrthorSizeCamera(Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale);
        txtSize.text = "Size " + m_currentSize;

        DOVirtual.DelayedCall(0.1f, () =>
        {
            transform.DOScale(new(m_scale * 1.2f, m_scale * 1.2f, m_scale * 1.2f), 0.1f).OnComplete(() =>
            {
                transform.DOScale(new(m_scale, m_scale, m_scale), 0.1f);
            });
        });
    }

    /// <summary>
    /// Snaps scale to m_scale and adds 10 score, for the player or the bot, whatever the item's
    /// exp. It then lets the game controller check the end condition before checking level.
    /// </summary>
    public void ClaimExp()
    {
        transform.localScale = new(m_scale, m_scale, m_scale);

        if (!isBot)
        {
            Singleton<GameController>.Instance.currentScore += 10;
            Singleton<MainCanvas>.Instance.popupGameplay.UpdatePlayerScore(Singleton<GameController>.Instance.currentScore);
        }
        else
        {
            Singleton<GameController>.Instance.botScore += 10;
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateBotScore(Singleton<GameController>.Instance.botScore);
        }

        Singleton<GameController>.Instance.CheckScoreEndGame();
        CheckSize();
    }

    /// <summary>
    /// Order: exp, then score and level through ClaimExp, then the target slot, then the item's own
    /// effect and despawn. An index of -1 marks a non-target item; only the player's claim calls
    /// CheckClaim.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        ItemController item = other.GetComponent<ItemController>();
        if (item == null || !Singleton<GameController>.Instance.isPlaying) return;
        m_currentExp += item.m_expBonus;
        ClaimExp();
        if (item.m_index != -1)
        {
            int index = item.m_index;
            // Index copied first so the callback does not read m_index after the item is despawned
            // and possibly re-initialised by Init.
            Singleton<MainCanvas>.Instance.popupGameplay.itemTargets[index].ClaimItem(item.transform, () => { if (!isBot) Singleton<MainCanvas>.Instance.popupGameplay.CheckClaim(index); });
        }
        item.ClaimAndDestroy();
    }

    /// <summary>
    /// Adds 15 seconds through the game controller and replays the effect.
    /// </summary>
    public void AddTime()
    {
        Singleton<GameController>.Instance.AddTime(15);

        VFX_AddTime.Clear();
        VFX_AddTime.Play();
    }

    /// <summary>
    /// Each active booster updates its UI slot and, once its time reaches zero, clears its flag and
    /// undoes its effect. Durations: upsize slot 0 10 s, indicator slot 1 15 s, magnet slot 2 8 s,
    /// freeze slot 3 10 s, flash 15 s.
    /// </summary>
    void CheckBooster()
    {
        if (isMagnet)
        {
            float radius = 2f * m_scale; // Bán kính hút
            float attractionSpeed = 4f; // Tốc độ hút
            float stopDistance = 2;

            // Cập nhật UI Timer
            if (TimeUntilReset(dateTimeStart_Magnet, 8) > TimeSpan.Zero)
            {
                Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(2, TimeUntilReset(dateTimeStart_Magnet, 8));

                // Tìm object trong vùng hút
                Collider[] hits = Physics.OverlapSphere(transform.position, radius, layerItem);
                foreach (var hit in hits)
                {
                    Transform itemTransform = hit.transform;
                    Rigidbody rb = itemTransform.GetComponent<Rigidbody>();

                    if (rb == null) continue;

                    // Items already within stopDistance of tf_Hole are not pulled further.
                    if (Vector3.Distance(itemTransform.position, tf_Hole.position) <= stopDistance)
                        continue;

                    // Tính hướng hút về hole
                    Vector3 direction = (tf_Hole.position - itemTransform.position).normalized;

                    // Downward component zeroed, then renormalised, so pulled items move only
                    // level or upward at full speed.
                    direction.y = direction.y < 0 ? 0 : direction.y;
                    direction.Normalize();

                    // Tính vị trí mới
                    Vector3 newPosition = itemTransform.position + direction * attractionSpeed * Time.fixedDeltaTime;

                    // Di chuyển object bằng Rigidbody
                    rb.MovePosition(newPosition);
                }
            }
            else
            {
                isMagnet = false;
                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[2].gameObject.SetActive(false);
                VFX_BoosterMagnet.gameObject.SetActive(false);
            }
        }

        if (isFreeze)
        {
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(3, TimeUntilReset(dateTimeStart_Freeze, 10));
            // On expiry the ice overlays fade from opaque to clear over 0.5 s, then deactivate,
            // and the game timer resumes.
            if (TimeUntilReset(dateTimeStart_Freeze, 10) <= TimeSpan.Zero)
            {
                VFX_BoosterFreeze.gameObject.SetActive(false);
                isFreeze = false;
                foreach (Image item in Singleton<MainCanvas>.Instance.popupGameplay.listImgIce)
                {
                    item.DOFade(0f, 0.5f).From(1).OnComplete(() =>
                    {
                        item.gameObject.SetActive(false);
                    });
                }
                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[3].gameObject.SetActive(false);
                Singleton<GameController>.Instance.OnResume();
            }
        }

        if (isUpSize)
        {
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(0, TimeUntilReset(dateTimeStart_UpSize, 10));
            if (TimeUntilReset(dateTimeStart_UpSize, 10) <= TimeSpan.Zero)
            {
                isUpSize = false;
                VFX_BoosterUpSize.gameObject.SetActive(false);

                // Recomputed after the flag clears, so m_scale drops back to the table value and
                // the camera follows it.
                CheckUseBoosterSize();
                transform.DOScale(new(m_scale, m_scale, m_scale), 0.1f);
                Singleton<CameraController>.Instance.SetOrthorSizeCamera(m_scale);
                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[0].gameObject.SetActive(false);
            }
        }


        if (isIndicator)
        {
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(1, TimeUntilReset(dateTimeStart_Indicator, 15));
            if (TimeUntilReset(dateTimeStart_Indicator, 15) <= TimeSpan.Zero)
            {
                isIndicator = false;
                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[1].gameObject.SetActive(false);
                Singleton<MainCanvas>.Instance.popupGameplay.OffInidicator();
            }
        }

        if (isFlash)
        {

            if (TimeUntilReset(dateTimeStart_Flash, 15) > TimeSpan.Zero)
            {
                // No UI slot for flash; the speed is rewritten every step, so a level-up during it
                // still gets the +0.03.
                m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed + 0.03f;
            }
            else
            {
                isFlash = false;
                VFX_Flash.gameObject.SetActive(false);
                m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed;
            }
        }


    }

    /// <summary>
    /// Calling again while active restarts the 15 s timer.
    /// </summary>
    public void Flash()
    {
        dateTimeStart_Flash = DateTime.Now;
        isFlash = true;
        VFX_Flash.gameObject.SetActive(true);
        VFX_Flash.Clear();
        VFX_Flash.Play();
    }

    /// <summary>
    /// Start plus time seconds minus the current wall-clock time; it turns negative once elapsed. A
    /// start 6 s ago with time 8 leaves 2 s.
    /// </summary>
    TimeSpan TimeUntilReset(DateTime dateTimeStart, float time)
    {
        var now = DateTime.Now;
        return dateTimeStart.AddSeconds(time) - now;
    }

    /// <summary>
    /// Grows to the boosted scale over 1.5 s with the camera following; the 10 s countdown starts
    /// from this call.
    /// </summary>
    public void Booster_UpSize()
    {
        isUpSize = true;
        VFX_BoosterUpSize.gameObject.SetActive(true);
        VFX_BoosterUpSize.Clear();
        VFX_BoosterUpSize.Play();

        CheckUseBoosterSize();
        transform.DOScale(new(m_scale, m_scale, m_scale), 1.5f);
        Singleton<CameraController>.Instance.SetOrthorSizeCamera(m_scale);
        dateTimeStart_UpSize = DateTime.Now;
    }

    /// <summary>
    /// Pauses the game timer through OnPauseTime until CheckBooster resumes it after 10 s.
    /// </summary>
    public void Booster_Freeze()
    {
        VFX_BoosterFreeze.gameObject.SetActive(true);
        VFX_BoosterFreeze.Clear();
        VFX_BoosterFreeze.Play();
        dateTimeStart_Freeze = DateTime.Now;
        isFreeze = true;
        Singleton<GameController>.Instance.OnPauseTime();
    }

    public void Booster_Magnet()
    {
        VFX_BoosterMagnet.gameObject.SetActive(true);
        VFX_BoosterMagnet.Clear();
        VFX_BoosterMagnet.Play();
        dateTimeStart_Magnet = DateTime.Now;
        isMagnet = true;
    }

    public void Booster_Indicator()
    {
        dateTimeStart_Indicator = DateTime.Now;
        isIndicator = true;
    }

    /// <summary>
    /// Moves each active timed booster's start later by time seconds, so 3 s left with time 5
    /// becomes 8 s; flash is not shifted.
    /// </summary>
    public void ReturnTimeBooster(float time)
    {
        if (isFreeze)
            dateTimeStart_Freeze = dateTimeStart_Freeze.AddSeconds(time);

        if (isIndicator)
            dateTimeStart_Indicator = dateTimeStart_Indicator.AddSeconds(time);

        if (isMagnet)
            dateTimeStart_Magnet = dateTimeStart_Magnet.AddSeconds(time);

        if (isUpSize)
            dateTimeStart_UpSize = dateTimeStart_UpSize.AddSeconds(time);
    }

    /// <summary>
    /// Spawns a pooled bomb effect 0.5 units above the hole, then tweens the stun slider from 5 to
    /// 0 over 6 s. Each shown unit therefore lasts 1.2 s, and movement resumes when the tween
    /// completes.
    /// </summary>
    public void StunByBomb()
    {
        ObjectPoolingManager.Instance.SpawnPooling("VFX_Bomb", new(transform.position.x, transform.position.y + 0.5f, transform.position.z));

        tweenStun.Kill();
        sliderStun.gameObject.SetActive(true);
        VFX_StunByBomb.gameObject.SetActive(true);
        sliderStun.maxValue = 5;
        txttimeStun.text = "5";
        sliderStun.value = 5;
        VFX_StunByBomb.Clear();
        VFX_StunByBomb.Play();
        isStun = true;
        tweenStun = sliderStun.DOValue(0, 6).OnUpdate(() => { txttimeStun.text = Mathf.Round(sliderStun.value).ToString(); }).OnComplete(() =>
        {
            sliderStun.gameObject.SetActive(false);
            VFX_StunByBomb.gameObject.SetActive(false);
            isStun = false;
        });
    }

    /// <summary>
    /// Shows and restarts the end-game effect that OnEnable hides, with a firework sound.
    /// </summary>
    public void EndGame()
    {
        VFX_EndGame.gameObject.SetActive(true);
        VFX_EndGame.Clear();
        VFX_EndGame.Play();
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.FireWork);
    }

}
