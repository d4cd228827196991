/*
 * Fills one stage entry in a stage list from its Stage, which must be set before Init. Init shows
 * the locked or unlocked panel depending on completePrecedeStage. The unlocked panel gets the
 * level range, number, fee, progress slider, normal or hard background, a target that depends on
 * the qualify type, a championship band from the player's rally history and the daily event tag.
 * For win-count stages, SetMapPeice lights one map image and greys the pieces past the cleared
 * count. UnLock plays the unlock animations, marks the stage unlocked and re-runs Init; clicks go
 * to ClickAction.
 */
using UnityEngine;
using System.Collections;
using System;
using Zenrilin.Model;
using Zenrilin.Util;


[AddComponentMenu("Zeus/Other/StageListItem")]
public class StageListItem : MonoBehaviour
{
    public GameObject LockedPanel;
    public GameObject UnlockedPanel;

    public GameObject MonsterCardPrefab;
    public GameObject UniqueMonsterPanel;

    public UILabel StageNumLabel;
    public UILabel StageFeeLabel;
    public UILabel MonsterClearCountLabel;
    public UILabel TotalMonsterCountLabel;
    public UILabel stageClearLabel;
    public UILabel stageMonsterName;
    public UILabel StageTitle;
    public GameObject spriteTargetMap;
    public UISprite spriteTargetMonster;
    public UISlider slider;
    public GameObject backgroundNormal;
    public GameObject backgroundHard;
    public Action<StageListItem> ClickAction;
    public tk2dSpriteAnimator unlockAnimator;
    public tk2dSpriteAnimator locker;
    public AudioClip unlockSoundEfftect;
    public AudioClip unlockCompleteSoundEffect;
    public GameObject eventTag;
    public GameObject championshipBand;
    public UILabel appearMonsterLevelLabel;
    private MonsterCard monsterCard;
    private Stage stage;
	private bool isHardMode = false;

    void Awake()
    {
        // 처음에 숨겨놓는다.
        unlockAnimator.gameObject.SetActive(false);
    }

    public Stage Stage
    {
        get { return stage; }
        set { this.stage= value; }
    }

    public void Init()
    {
        // 활성/비활성에 따른 아이템 표시
        LockedPanel.SetActive(!stage.completePrecedeStage);
        UnlockedPanel.SetActive(stage.completePrecedeStage);

        if (stage.completePrecedeStage)
        {
			isHardMode = stage.isHardMode;
            // appearMonsterLevelText must hold at least one '_': 3_7 shows as LV : 3~7, with the
            // range wrapped in the b3de1d colour markup.
            appearMonsterLevelLabel.text = string.Format("LV : [b3de1d]{0}~{1}",stage.appearMonsterLevelText.Split('_')[0], stage.appearMonsterLevelText.Split('_')[1]);
            StageNumLabel.text = string.Format("{0}.", stage.stageNum);
            StageFeeLabel.text = stage.playFee.ToString("N0");

            // Map pieces are set up only for win-count stages; other types skip the lookup, which
            // throws when a map image is missing.
            if (stage.stageQualifyType == StageQualifyType.WIN_COUNT) {
				SetMapPeice(stage.needMapEffect);
			}
			
			spriteTargetMap.SetActive(stage.stageQualifyType == StageQualifyType.WIN_COUNT);
            spriteTargetMonster.gameObject.SetActive(stage.stageQualifyType == StageQualifyType.MONSTER_COLLECT);

			stageClearLabel.gameObject.SetActive(stage.stageQualifyType == StageQualifyType.WIN_COUNT);			
			stageMonsterName.gameObject.SetActive(stage.stageQualifyType == StageQualifyType.MONSTER_COLLECT);			

            MonsterClearCountLabel.text = stage.collectedMonsterCount.ToString();
            TotalMonsterCountLabel.text = stage.appearMonsterCount.ToString();            
            backgroundHard.SetActive(isHardMode);
            backgroundNormal.SetActive(!isHardMode);
			
            // The count check avoids dividing by zero; 3 collected of 12 sets the slider to 0.25.
            if (slider != null && stage.appearMonsterCount > 0)
            {
                slider.sliderValue = (float)stage.collectedMonsterCount / (float)stage.appearMonsterCount;
            }

            if ( stage.stageQualifyType == StageQualifyType.WIN_COUNT ) {
                StageTitle.text = Localization.Localize("STAGE_TITLE_CLEAR");
                // Min caps the shown progress: 7 clears against a 5-win goal shows 5/5, with the
                // slash and total in the eeeeee colour markup.
                stageClearLabel.text = string.Format("{0}[eeeeee]/{1}", Mathf.Min(stage.clearedCount, stage.qualifyWinCount), stage.qualifyWinCount);
			}
            else if ( stage.stageQualifyType == StageQualifyType.MONSTER_COLLECT) {
                StageTitle.text = Localization.Localize("STAGE_TITLE_MONSTER");
                if ( !string.IsNullOrEmpty (stage.qualifyMonsterName)) {
                    // A cleared monster-collect stage shows a localized cleared text instead of
                    // the monster name; an empty name leaves the label unchanged.
                    if (stage.cleared)
                    {
                        stageMonsterName.text = Localization.Localize("STAGE_TITLE_MONSTER_CLEARED");
                    }
                    else
                    {
                        stageMonsterName.text = stage.qualifyMonsterName;
                    }
				}
            }
            else
            {
                StageTitle.text = "??";
            }
            Player player = SessionUtil.FindPlayer();

            // The band shows only while the rally has time left, its theme and stageNum match this
            // stage, and rallyNo is 1, 4 or 5; every other case hides it.
            if (player.playerRallyHistory != null && player.playerRallyHistory.leftTime > 0)
            {
                if (player.playerRallyHistory.themeNum == stage.themeNum)
                {
                    if (player.playerRallyHistory.rallyNo == 1 && stage.stageNum == player.playerRallyHistory.stageNum)
                    {
                        championshipBand.SetActive(true);
                    }
                    else if (player.playerRallyHistory.rallyNo == 4 || player.playerRallyHistory.rallyNo == 5)
                    {
                        if (player.playerRallyHistory.stageNum == stage.stageNum)
                        {
                            championshipBand.SetActive(true);
                        }
                        else
                        {
                            championshipBand.SetActive(false);
                        }
                    }
                    else
                    {
                        championshipBand.SetActive(false);
                    }
                }
                else
                {
                    championshipBand.SetActive(false);
                }
            }
            else
            {
                championshipBand.SetActive(false);
            }
            if (eventTag) eventTag.SetActive(stage.dailyEvent);
            // When both the band and a visible event tag are shown, the tag moves to the fixed
            // spot (-105, 333).
            if (championshipBand.activeSelf && eventTag && eventTag.activeSelf) eventTag.transform.localPosition = new Vector3(-105f, 333f, 0);
        }
        else if (monsterCard != null)
        {
            GameObject.DestroyImmediate(monsterCard);
            monsterCard = null;
        }

    }

    private void SetMapPeice(bool mapEffect) {

        string containerPath = "Unlocked/mapImage";
        // The map image is chosen by the win goal: a qualifyWinCount of 3 looks for
        // Unlocked/mapImage/map3.
        string successMapPath = string.Format("Unlocked/mapImage/map{0}", stage.qualifyWinCount );
        Transform container = transform.FindChild(containerPath);
        Transform successMap = transform.FindChild(successMapPath);
		
		// A missing container or map child throws an exception rather than leaving the map unset.
		if (successMap == null || container == null) {
			throw new UnityException("no map image");
		}
		
        for (int i = 0; i < container.childCount; i++) {

            // 성공 이미지는 온로드
            // 성공 외 이미지는 오프로드
            if (container.GetChild(i) != successMap ) {
                container.GetChild(i).gameObject.SetActive(false);
            } else {
                container.GetChild(i).gameObject.SetActive(true);
            }
        }

        // 현재 성공 이미지에 달성범위 적용 하기
        for ( int i = 0; i < successMap.childCount; i++) {

            Transform mapPiece = successMap.GetChild(i);
			
			
			TweenScale twScale = mapPiece.GetComponent<TweenScale>();
			
			// Only the piece for the latest clear keeps its TweenScale, and only when mapEffect is
			// set: with clearedCount 2 that is index 1.
			if (!mapEffect || i != stage.clearedCount - 1) {
				Destroy(twScale);
			}
			
			var sprites =  mapPiece.GetComponentsInChildren<UISprite>(true);
			
			// The first UISprite found, which may be on the piece itself, is the one that gets
			// coloured.
			UISprite spMap = sprites[0];
			
            // Pieces below clearedCount are white and the rest grey, so 2 clears light indices 0
            // and 1.
            if (i < stage.clearedCount) {
                spMap.color = Color.white;
            } else {
                spMap.color = Color.gray;
            }

        }

    }


    void OnClick()
    {
        if (ClickAction != null)
        {
            ClickAction(this);
        }
    }

    void OnClickCard(MonsterCard card)
    {
        // A click on a card raises the same ClickAction as a click on the item itself.
        OnClick();
    }


    public IEnumerator UnLock()
    {
        // Lock을 해제한다.
        unlockAnimator.gameObject.SetActive(true);
        unlockAnimator.Play();

        // The first animation gets a fixed one second rather than being waited on.
        yield return new WaitForSeconds(1f);

        unlockAnimator.gameObject.SetActive(false);

        locker.gameObject.SetActive(true);
        locker.Play();

        if (unlockSoundEfftect != null) NGUITools.PlaySound(unlockSoundEfftect);

        while (locker.Playing) yield return null;

        // The stage is marked unlocked only after the locker animation stops; Init then switches
        // to the unlocked panel.
        stage.completePrecedeStage = true;
        Init();

        if (unlockCompleteSoundEffect != null) NGUITools.PlaySound(unlockCompleteSoundEffect);

        // Callers yielding on UnLock resume 0.5s after the completion sound.
        yield return new WaitForSeconds(0.5f);
    }
}
