/*
 * Fills the championship info card from the logged-in player's current rally history. Init first
 * hides every per-kind info block. It then switches on the rally kind to write a title, a
 * condition text and kind-specific labels and sprites (monster requirements, a stage, or a gem),
 * followed by the shared clear and current scores. Last, it shows one block chosen from
 * infoByTargets by the kind's value modulo 3, and once the rally has no time left it swaps the
 * shortcut button for a centered record button. Values that are zero, empty or NONE are shown as
 * "-" in notApplicableColor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;

public class ChampionShipInfoView : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel conditionDescLabel;

    public UILabel standardScoreLabel;
    public UILabel currentScoreLabel;
    public UILabel notCompleteLabel;

    /// <summary>
    /// Per-kind info blocks; Init hides all of them and later shows the one at index rallyKind % 3,
    /// so only indices 0 to 2 can be chosen.
    /// </summary>
    public List<GameObject> infoByTargets;

    public MonsterCard monsterCard;
    public UILabel monsterNameLabel;
    public UILabel monsterRarityLabel;
    public UILabel monsterGradeLabel;
    public UILabel monsterLevelLabel;
    public UILabel monsterTypeLabel;
    public UILabel monsterLevelLimitLabel;
    public UILabel monsterGradeLimitLabel;

    public UISprite stagethemeSprite;
    public UILabel stageNumLabel;
    public UISprite gemSprite;
    public UILabel gemNameLabel;
    public UILabel gemLevelLabel;
    
    /// <summary>
    /// Text color for filled-in values; notApplicableColor below is used for the "-" placeholders.
    /// </summary>
    Color nomalColor = new Color(1f, 0.85490196078f, 0.050980392157f);
    Color notApplicableColor = new Color(0.596078431372549f, 0.596078431372549f, 0.596078431372549f);

    public UILabel currentTitleLabel;
    public GameObject myRecordButton;    
    public GameObject shotcutButton;

    public void Init()
    {
		// infomation
        Player player = SessionUtil.FindPlayer();

        // Every block is hidden first, so a block shown by an earlier Init does not stay visible,
        // including when the early return below leaves nothing shown.
        foreach (GameObject target in infoByTargets) {
			target.SetActive (false);
		}

		// Without rally history nothing else is written, and labels keep whatever text they had.
		if (player.playerRallyHistory == null) {
			return;
		}

		switch (player.playerRallyHistory.rallyKind) {
		case RallyKind.HUNTING:
            titleLabel.text = Localization.Localize("MONSTER_HUNT");
            conditionDescLabel.text = Localization.Localize("MONSTER_ACHIEVE_DESC");

            // The monster card preview is built only for rally number 1; other rallies leave the
            // card as it was. A missing target grade is shown as S on the card, and the combat
            // skill is cleared to 0.
            if (player.playerRallyHistory.rallyNo == 1)
            {
                Monster monster = new Monster();
                monster.monsterNum = player.playerRallyHistory.targetMonsterNum;
                monster.monsterRarity = player.playerRallyHistory.monsterRarity.ToString();
                monster.monsterGrade = player.playerRallyHistory.targetMonsterGrade == MonsterGrade.NONE ? MonsterGrade.S : player.playerRallyHistory.targetMonsterGrade;
                monster.level = player.playerRallyHistory.monsterLevel;
                monster.deckCost = player.playerRallyHistory.monsterCost;

                monster.combatSkillNum = 0;

                monsterCard.FrameVisible = false;
                monsterCard.Monster = monster;
                monsterCard.gameObject.SetActive(true);
            }

            // A level of 0 or less means there is no level requirement, so the label shows "-" in
            // the not-applicable color and the level limit label is hidden.
            monsterLevelLabel.text = player.playerRallyHistory.monsterLevel > 0 ? player.playerRallyHistory.monsterLevel.ToString() : "-";
            monsterLevelLabel.color = player.playerRallyHistory.monsterLevel > 0 ? nomalColor : notApplicableColor;
            monsterLevelLimitLabel.gameObject.SetActive(player.playerRallyHistory.monsterLevel > 0);

            monsterNameLabel.text = player.playerRallyHistory.monsterName == string.Empty ? "-" : player.playerRallyHistory.monsterName;
            monsterNameLabel.color = player.playerRallyHistory.monsterName == string.Empty ? notApplicableColor : nomalColor;

            if (player.playerRallyHistory.targetMonsterType != MonsterType.NONE)
            {
                monsterTypeLabel.text = player.playerRallyHistory.targetMonsterType == MonsterType.ATK_MONSTER ? Localization.Localize("FIGHTER") : Localization.Localize("WORKER");
                monsterTypeLabel.color = nomalColor;
            }
            else
            {
                monsterTypeLabel.text = "-";
                monsterTypeLabel.color = notApplicableColor;
            }

            string star = Localization.Localize("STAR");
            // Target rarity takes precedence over the history's monsterRarity; if both are Zero
            // the rarity shows "-".
            if (player.playerRallyHistory.targetMonsterRarity != MonsterRarity.Zero || player.playerRallyHistory.monsterRarity != MonsterRarity.Zero)
            {
                string targetRarity = star;
                MonsterRarity rarity = player.playerRallyHistory.targetMonsterRarity != MonsterRarity.Zero ? player.playerRallyHistory.targetMonsterRarity : player.playerRallyHistory.monsterRarity;
                // The loop appends (int)rarity - 1 stars to the one already in targetRarity, so a
                // rarity whose value is 4 yields four stars.
                for (int index = 0; index < (int)rarity - 1; index++)
                {
                    targetRarity += star;
                }
                monsterRarityLabel.text = targetRarity;
                monsterRarityLabel.color = nomalColor;
            }
            else
            {
                monsterRarityLabel.text = "-";
                monsterRarityLabel.color = notApplicableColor;
            }

            // With a target grade, its enum name becomes the label text; on rally number 3 the
            // grade limit label is also hidden.
            if (player.playerRallyHistory.targetMonsterGrade != MonsterGrade.NONE)
            {
                monsterGradeLabel.text = player.playerRallyHistory.targetMonsterGrade.ToString();
                if (player.playerRallyHistory.rallyNo == 3)
                {
                    monsterGradeLimitLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                monsterGradeLabel.text = "-";
                monsterGradeLabel.color = notApplicableColor;
                monsterGradeLimitLabel.gameObject.SetActive(false);
            }
			break;
		case RallyKind.STAGECLEAR:
            titleLabel.text = Localization.Localize("REQUIRE_STAGE_CLEAR");
            conditionDescLabel.text = Localization.Localize("STAGE_ACHEIVE_DESC");

            // Stage kinds build names from the theme number; for example, theme 2 and stage 5 give
            // sprite "theme2" and label "2-5".
            stagethemeSprite.spriteName = "theme" + player.playerRallyHistory.themeNum.ToString();
            stageNumLabel.text = player.playerRallyHistory.themeNum.ToString() + "-" + player.playerRallyHistory.stageNum.ToString();
			break;
		case RallyKind.STAGEPOINT:
            titleLabel.text = Localization.Localize("REQUIRE_TOP_SCORE");
            conditionDescLabel.text = Localization.Localize("STAGE_SCORE_ACHEIVE_DESC");

            stagethemeSprite.spriteName = "theme" + player.playerRallyHistory.themeNum.ToString();
            stageNumLabel.text = player.playerRallyHistory.themeNum.ToString() + "-" + player.playerRallyHistory.stageNum.ToString();
			break;
		case RallyKind.GEM:
            titleLabel.text = Localization.Localize("GEM_COLLECT");
            conditionDescLabel.text = Localization.Localize("GEM_ACHIEVE_DESC");

            gemLevelLabel.text = player.playerRallyHistory.gemLevel > 0 ? player.playerRallyHistory.gemLevel.ToString() : "-";
            gemLevelLabel.color = player.playerRallyHistory.gemLevel > 0 ? nomalColor : notApplicableColor;

            // The gem name is shown only when gemNum is positive, but the gem icon is still set
            // and shown for any gemNum.
            gemNameLabel.text = player.playerRallyHistory.gemNum > 0 ? player.playerRallyHistory.gemName.ToString() : "-";
            gemNameLabel.color = player.playerRallyHistory.gemNum > 0 ? nomalColor : notApplicableColor;

            gemSprite.spriteName = SpriteName.GetGemIconSpriteName(player.playerRallyHistory.gemNum);
            gemSprite.gameObject.SetActive(true);
			break;

        default:
			break;
		}

        // Scores are written for every kind and then read back from the label text: the
        // not-complete marker shows only when clearPoint exceeds nowPoint, for example 1000
        // against 420.
        standardScoreLabel.text = player.playerRallyHistory.clearPoint.ToString();
        currentScoreLabel.text =  player.playerRallyHistory.nowPoint.ToString();
		
		if (Convert.ToInt32(standardScoreLabel.text) > Convert.ToInt32(currentScoreLabel.text)) {
			notCompleteLabel.gameObject.SetActive(true);
		} else {
			notCompleteLabel.gameObject.SetActive(false);
		}
			
		// The block index is the kind's enum value modulo 3, so a kind whose value is 4 would show
		// block 1.
		infoByTargets[(int)player.playerRallyHistory.rallyKind % 3].SetActive (true);

		// Once leftTime is zero or below, the shortcut is hidden, the record button moves to x = 0
		// while keeping its y and z, and the current title switches to the record title.
		if (player.playerRallyHistory.leftTime <= 0) {
			shotcutButton.SetActive (false);
			myRecordButton.transform.localPosition = new Vector3 (0, myRecordButton.transform.localPosition.y, myRecordButton.transform.localPosition.z);
			currentTitleLabel.text = Localization.Localize("MY_RECORD");
		}
    }
}
