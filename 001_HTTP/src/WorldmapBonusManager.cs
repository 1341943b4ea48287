/*
 * Runs a coroutine director that sends bonus characters across the world map once the player
 * leaves the map still. Offset changes from WorldMap reset a hold timer. After the map has been
 * still for HoldingTime, owned characters whose bonus charge has elapsed are collected and
 * shuffled, then spawned from a pool with staggered delays, a random side and height, and random
 * forces. Tapping one pays gold, saves player data, shows floating text and restamps that
 * character's charge time. The director then waits AppearanceTime before checking again, and
 * InitWithDataRaw must be called to start it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldmapBonusManager : MonoBehaviour
{
    public float HoldingTime = 1.0f;
    public float MinCheckChargeTime = 1.0f;
    public float AppearanceTime = 15.0f;
    /// <summary>
    /// Upper limit on the number of characters spawned by one phase 1 pass.
    /// </summary>
    public int PhaseUsingMaxCount = 10;

    public WorldMap WorldMapInst;
    public RectTransform CanvasRectTrans;
    public Lean.LeanPool DestroyEffectPooler;
    public Lean.LeanPool TextEffectPooler;
    public Lean.LeanPool BonusBootoPooler;

    /// <summary>
    /// Per-character spawn delays and y offsets, shuffled each pass and indexed by the character's
    /// position in the shuffled list.
    /// </summary>
    public float[] ShuffleAppearanceTiming;
    public float[] ShuffleAppearanceYOffset;

    public float RandomMinRangeJump;
    public float RandomMaxRangeJump;
    public float RandomMinRangeVelocity;
    public float RandomMaxRangeVelocity;

    /// <summary>
    /// Starts true, so the first phase 0 pass resets the hold timer.
    /// </summary>
    bool isOffsetChanged = true;


    bool initialized = false;
    List<character_tableData> dataRawList;

    List<float> shuffleAppearanceTimingList;
    List<float> shuffleAppearanceYOffsetList;

    void Awake()
    {
        // Copies the inspector arrays into the lists that phase 1 shuffles, leaving the arrays
        // themselves as set.
        shuffleAppearanceTimingList = new List<float>(ShuffleAppearanceTiming);
        shuffleAppearanceYOffsetList = new List<float>(ShuffleAppearanceYOffset);
    }

    void OnDestroy()
    {
        // Removes the handler added in InitWithDataRaw.
        WorldMapInst.OnOffsetChanged -= onDragOffsetChanged;
    }

    public void InitWithDataRaw(character_table dataRaw)
    {
        // Later calls return at once, so the handler and the director coroutine are added only
        // once.
        if (initialized)
        {
            return;
        }
        initialized = true;

        dataRawList = new List<character_tableData>(dataRaw.dataArray);

        WorldMapInst.OnOffsetChanged += onDragOffsetChanged;

        StartCoroutine(startDirector());
    }

    void onDragOffsetChanged(float xOffset)
    {
        isOffsetChanged = true;
    }

    bool isBonusAvailable(ObscuredInt uid)
    {
        // True when more seconds than WORLDMAP_CHAR_BONUS_CHARGE_SEC have passed since the time
        // stored for this uid, measured with UnbiasedTime.
        return GameManager.WORLDMAP_CHAR_BONUS_CHARGE_SEC < (UnbiasedTime.Instance.Now() - PlayerData.DataWorldmapCharBounus[uid]).TotalSeconds;
    }

    IEnumerator startDirector()
    {
        int phaseNo = 0;
        float holdingBeganTime = Time.time;
        float checkTimeElapsed = Time.time;
        float bootoAppearTimeElapsed = Time.time;

        List<ObscuredInt> availableCharList = new List<ObscuredInt>();

        // Phase 0 waits for a still map and looks for chargeable characters, phase 1 schedules
        // spawns, and phase 2 waits AppearanceTime. A continue re-runs the switch in the same
        // frame, while a break ends the frame at the yield below.
        while (Application.isPlaying)
        {
            switch (phaseNo)
            {
                case 0:
                    // 근간 변경 체크
                    if (isOffsetChanged)
                    {
                        holdingBeganTime = Time.time;
                        isOffsetChanged = false;
                    }
                    // 조정시간 확인 및 체크 조건 확인 
                    else if (HoldingTime <= Time.time - holdingBeganTime
                        && MinCheckChargeTime <= Time.time - checkTimeElapsed)
                    {
                        // Besides the hold, checks are spaced at least MinCheckChargeTime apart,
                        // so the character scan does not run every frame.
                        checkTimeElapsed = Time.time;

                        // 보너스 가능 인벤토리 리스팅
                        availableCharList.Clear();
                        for (int i = 0, iLen = PlayerData.instance.HaveCharactor.Count; i < iLen; i++)
                        {
                            if (isBonusAvailable(PlayerData.instance.HaveCharactor[i]))
                            {
                                availableCharList.Add(PlayerData.instance.HaveCharactor[i]);
                            }
                        }
                        if (0 < availableCharList.Count)
                        {
                            phaseNo = 1;
                            continue;
                        }
                    }
                    break;

                case 1:
                    availableCharList.Shuffle();
                    shuffleAppearanceTimingList.Shuffle();
                    shuffleAppearanceYOffsetList.Shuffle();
                    
                    // 한 번의 실행 당 최대 PhaseUsingMaxCount 마리의 부스터를 내보낸다 
                    for (int i = 0, iLen = availableCharList.Count, dataIdx = 0;
                            iLen > i; i++)
                    {
                        // A per-iteration copy, so each completion callback reads its own index
                        // rather than the final loop value.
                        int closureIdx = i;

                        // The empty tween works as a timer: its duration is the spawn delay, and
                        // the spawn happens in setOnComplete.
                        LeanTween.value(gameObject, (norm) => { }, 0.0f, 1.0f,
                            shuffleAppearanceTimingList[closureIdx])
                            .setOnComplete(() =>
                            {
                                var uid = availableCharList[closureIdx];
                                var chDataRawRecord = dataRawList.Find(s => s.Uid == uid);

                                // 부스터 인벤토리에서 등장 캐릭터 찾기
                                var newWorldChCtrl = BonusBootoPooler.FastSpawn(Vector3.zero, Quaternion.identity, BonusBootoPooler.transform)
                                    .GetComponent<WorldmapCharControl>();

                                // Either side is chosen with roughly equal chance; the random jump
                                // and velocity ranges are passed as the character's jump and move
                                // forces.
                                bool isFromLeft = 0.5f <= UnityEngine.Random.value;

                                newWorldChCtrl.Reset(WorldMapInst, DestroyEffectPooler, isFromLeft, chDataRawRecord,
                                        shuffleAppearanceYOffsetList[closureIdx],
                                        UnityEngine.Random.Range(RandomMinRangeJump, RandomMaxRangeJump),
                                        UnityEngine.Random.Range(RandomMinRangeVelocity, RandomMaxRangeVelocity),
                                        () =>
                                        {
                                            // Leaving the screen only despawns the character and
                                            // leaves its charge time untouched, so it can appear
                                            // again on the next check.
                                            BonusBootoPooler.FastDespawn(newWorldChCtrl.gameObject);
                                        },
                                        (position) =>
                                        {
                                            SoundManager.Instance.PlaySFX("39", 0.7f);

                                            BonusBootoPooler.FastDespawn(newWorldChCtrl.gameObject);

                                            int addGold = 0;
                                            // Integer Random.Range excludes the maximum, so STONE
                                            // characters give 10 to 19 gold and all others give 5
                                            // to 9.
                                            switch (chDataRawRecord.Cost_type)
                                            {
                                                case COST_TYPE.STONE:
                                                    addGold = UnityEngine.Random.Range(10, 20);
                                                    PlayerData.instance.Gold += addGold;
                                                    break;
                                                default:
                                                    addGold = UnityEngine.Random.Range(5, 10);
                                                    PlayerData.instance.Gold += addGold;
                                                    break;
                                            }

                                            PlayerData.SaveData();
                                            UIMainControl.instance.UpdatePlayerData();

                                            // Converts the world position to viewport 0..1, then
                                            // to an offset from the canvas centre: viewport (0.75,
                                            // 0.5) on a 1280x720 canvas gives (320, 0).
                                            var targetScreenPos = WorldMapInst.WorldmapCharCamera.WorldToViewportPoint(position);
                                            var canvSizes = CanvasRectTrans.sizeDelta;
                                            Vector2 screenPos = new Vector2(targetScreenPos.x,  targetScreenPos.y);
                                            screenPos.x = screenPos.x * canvSizes.x - canvSizes.x * 0.5f;
                                            screenPos.y = screenPos.y * canvSizes.y - canvSizes.y * 0.5f;

                                            var textPooled = TextEffectPooler.FastSpawn(Vector3.zero, Quaternion.identity, CanvasRectTrans)
                                                .GetComponent<LeanPoolAutoDespawnAnimator>();
                                            var textPooledRect = textPooled.GetComponent<RectTransform>();
                                            textPooledRect.anchoredPosition = screenPos;
                                            textPooled.transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text = string.Format("<sprite name=gold> +{0}", addGold);
                                            textPooled.Init(TextEffectPooler, "Base Layer.BonusGoldText");
                                            
                                            // Restarting the charge here keeps the tapped
                                            // character out of bonus checks until the charge time
                                            // passes again.
                                            PlayerData.DataWorldmapCharBounus[uid] = UnbiasedTime.Instance.Now();
                                        });
                            });

                        // dataIdx counts scheduled spawns: with 12 available and
                        // PhaseUsingMaxCount 10, the loop breaks after the tenth, leaving two for
                        // a later pass.
                        if (PhaseUsingMaxCount <= ++dataIdx)
                        {
                            break;
                        }
                    }

                    phaseNo = 2;
                    bootoAppearTimeElapsed = Time.time;
                    continue;

                case 2:
                    // 부스터 캐릭터가 다소간 표시된 이후 원상복구/조건 재충족
                    if (AppearanceTime <= Time.time - bootoAppearTimeElapsed)
                    {
                        // Back in phase 0, isOffsetChanged still holds whatever drags set during
                        // the display, so the hold timer may restart first.
                        phaseNo = 0;
                        continue;
                    }
                    break;
            }

            yield return 0;
        }
    }
}
