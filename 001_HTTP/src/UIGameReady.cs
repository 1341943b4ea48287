/*
 * Shows the pre-game panel for the selected stage and restores the main navigation when it closes.
 * Init picks a hidden stage or a regular stage from GameManager's indices, fills in the title,
 * skip cost and best clear time, and plays a star animation that matches the cleared missions.
 * close reverses Init's changes to the navigation and hides the content half a second later. The
 * isOpen flag is shared by Init, close and that delayed hide.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean;
using TMPro;

public class UIGameReady : MonoBehaviour, IDialog
{
    public Sprite star_on; // 클리어 상태에 사용
    public Sprite star_off; // 클리어 상태에 사용

    // 일반은 도전모드, 회색은 긴급모드, 빨강은 위험모드
    public Sprite[] missionTypeIcon; // 미션 타입 아이콘

    public TextMeshProUGUI stageText; // 스테이지 텍스트
    public TextMeshProUGUI stageSkip; // 스킵 텍스트
    public TextMeshProUGUI clearTimeText; // 스테이지 클리어시간

    public UIMission[] mission; // 미션 텍스트들
    public Button skipStage; // 스테이지 스킵 버튼
    public Animator animStars; // 스타 개수 애니메이션

    // 숨겨진 스테이지 정보
    public GameObject hiddenKeyGO;
    public TextMeshProUGUI hiddenKeyCount; // 월드별 키 개수
    public Image hiddenKeyIcon;
    public Image stampIcon;

    public GameObject rootContents;
    public Animator rootAnim;

    /// <summary>
    /// Init sets this to true and close sets it to false, and the delayed hide in close reads it.
    /// </summary>
    public bool isOpen = false;

    public void Awake()
    {
        // Keeps the panel contents hidden until Init runs.
        rootContents.SetActive(false);
    }

    public void Init()
    {
        isOpen = true;
        rootContents.SetActive(true);
        UIMainControl.instance.naviAnim.SetTrigger("close");
        UIMainControl.instance.btnAD.SetActive(false);
        UIMainControl.instance.btnMultiplay.SetActive(false);

        stageText.text = Lean.LeanLocalization.GetTranslationText("l0022") + " " + (GameManager.currentLevelIdx + 1);
        stageSkip.text = "-" + GameManager.STAGE_SKIP;
        clearTimeText.text = Lean.LeanLocalization.GetTranslationText("l0026");
        skipStage.interactable = true;


        int starCount = 0;
        LevelStatus levelStatus = null;
        hiddenKeyGO.SetActive(false);
        hiddenKeyIcon.enabled = false;
        stampIcon.enabled = true;

        // A non-negative data index selects a hidden stage. Otherwise an opened level
        // (openLevelCount greater than the index) loads its status and disables skipping. A locked
        // level has no status, so it shows zero stars and the default time text.
        if (GameManager.currentDataIdx > -1)
        {
            ValuePotionManager.OpenInterstitial("Start_HiddenStage" + (GameManager.currentDataIdx + 1));
            // 히든스테이지 세팅
            hiddenKeyGO.SetActive(true);

            // 열쇠 갯수를 보여준다
            hiddenKeyCount.text = PlayerData.instance.HiddenKey.ToString();

            // 숨겨진 스테이지 열렸는가?
            stageText.text = Lean.LeanLocalization.GetTranslationText("l0062") + " " + (GameManager.currentDataIdx + 1);
            levelStatus = PlayerData.instance.GetHiddenLevelStatus(GameManager.currentDataIdx);
            skipStage.interactable = false;
            hiddenKeyIcon.enabled = true;
            stampIcon.enabled = false;
        }
        else if (PlayerData.instance.openLevelCount > GameManager.currentLevelIdx)
        {
            ValuePotionManager.OpenInterstitial("Start_Stage" + (GameManager.currentLevelIdx + 1));
            // 레벨 오픈
            levelStatus = PlayerData.instance.GetLevelStatus(GameManager.currentLevelIdx);
            skipStage.interactable = false;
        }
        else
        {
            ValuePotionManager.OpenInterstitial("Start_Stage" + (GameManager.currentLevelIdx + 1));
        }

        if (levelStatus != null)
        {
            // A clear time of zero or less counts as no record, so the default text stays. For
            // example, 12.345 shows as "12.35 sec".
            if (levelStatus.clearTime > 0)
                clearTimeText.text = string.Format("{0:F2} sec", levelStatus.clearTime);

            // This reads missions 0 to 2, so the status must hold at least three missions, and
            // starCount ends between 0 and 3.
            if (levelStatus.mission[0].isClear)
                starCount++;

            if (levelStatus.mission[1].isClear)
                starCount++;

            if (levelStatus.mission[2].isClear)
                starCount++;           
        }

        // Stage numbers below 31 (index 0 to 29) are never skippable. Index 30 shows 31 and keeps
        // the earlier setting.
        if (GameManager.currentLevelIdx + 1 < 31) skipStage.interactable = false;

        // The chosen stage's missions, each with its star.
        if (GameManager.currentDataIdx < 0)
            for (int i = 0; i < mission.Length; i++) mission[i].SetMissionInfo(GameManager.currentLevelIdx, i);

        // Fires the trigger "star0" to "star3". Mission rows are filled only for regular stages.
        animStars.SetTrigger("star" + starCount);

    }

    public void close()
    {
        isOpen = false;

        UIMainControl.instance.naviAnim.SetTrigger("open");
        UIMainControl.instance.btnAD.SetActive(true);
        UIMainControl.instance.btnMultiplay.SetActive(true);

        // If Init runs again within 0.5 seconds, isOpen is true again, so the contents stay
        // visible.
        LeanTween.delayedCall(0.5f, () => {
            // 지연 닫힘으로 인해서 다시 OPEN을 누르는 경우가 발생함.
            if (isOpen == false)
            {
                rootContents.SetActive(false);
            }           
        });
    }



    

}
