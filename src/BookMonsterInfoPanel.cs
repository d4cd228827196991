/*
 * Displays one monster-book entry. Show either uses the passed MonsterCollectionData directly when
 * it has both fighter and worker stats, or fetches the full record through a loading popup;
 * onLoadMonsterData then runs Init, Refresh, the base Show and a bait-list scroll reset in that
 * order. Refresh rebuilds a SimpleMonster from the current awaken flag and display type and pushes
 * it to the card, the stat and skill labels, and the mode objects; the two toggle handlers flip
 * those flags and call Refresh again. Skill rows remember which skill they show so the press
 * handlers can open a detail popup. Show and Hide notify an in-game manager, when one exists, that
 * the large card popup opened or closed.
 */
using System;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;
using UnityEngine;

[AddComponentMenu("Zeus/Panel/BookMonsterInfoPanel")]
public class BookMonsterInfoPanel : PanelBase
{
    /// <summary>
    /// Length in seconds of one sweep of the awakened-name outline between the two gradient
    /// colours; AnimateMonsterLabel divides by it to get a 0 to 1 blend factor.
    /// </summary>
    private const float gradientDuration = 1.0f;

    /// <summary>
    /// One skill row that shows either a combat skill or a worker skill. It keeps the shown skill
    /// in CombatSkill or WorkerSkill, with the other set to null, for ShowSkillPopup to read.
    /// </summary>
    [Serializable]
    public class SkillPanel
    {
        public GameObject layer;
        public UISprite SkillIcon;
        public UISprite WorkerSkillIcon;
        public UILabel SkillName;
        public UILabel passiveLabel;

        public CombatSkill CombatSkill;
        public WorkerSkill WorkerSkill;
        public bool isSkillEnabled;

        public void Show(WorkerSkill skill, bool skillEnabled = true)
        {
            // Disabled skills are tinted gray on both icon and name, while enabled ones get a
            // white icon and the fixed name colour.
            isSkillEnabled = skillEnabled;

            WorkerSkillIcon.spriteName = SpriteName.WorkerSkillIcon(skill);
            if (skillEnabled)
            {
                WorkerSkillIcon.color = Color.white;
                SkillName.color = new Color(0.9882353f, 0.89411765f, 0.7294118f, 1.0f);
            }
            else
            {
                WorkerSkillIcon.color = Color.gray;
                SkillName.color = Color.gray;
            }

            SkillName.text = skill.skillName;
            // Clearing CombatSkill makes ShowSkillPopup route a press on this row to the worker
            // skill.
            CombatSkill = null;
            WorkerSkill = skill;
            SkillIcon.gameObject.SetActive(false);
            WorkerSkillIcon.gameObject.SetActive(true);
            // passiveLabel is optional per row and is only used when assigned; worker skills
            // always hide it.
            if (passiveLabel != null)
            {
                passiveLabel.gameObject.SetActive(false);
            }
            layer.SetActive(true);
        }

        public void Show(CombatSkill skill, bool skillEnabled = true)
        {
            isSkillEnabled = skillEnabled;

            SkillIcon.spriteName = SpriteName.CombatSkillIcon(skill);
            if (skillEnabled)
            {
                SkillIcon.color = Color.white;
                SkillName.color = new Color(0.9882353f, 0.89411765f, 0.7294118f, 1.0f);
            }
            else
            {
                SkillIcon.color = Color.gray;
                SkillName.color = Color.gray;
            }

            SkillName.text = skill.skillName;
            CombatSkill = skill;
            WorkerSkill = null;
            SkillIcon.gameObject.SetActive(true);
            WorkerSkillIcon.gameObject.SetActive(false);
            if (passiveLabel != null)
            {
                // The passive tag appears only for combat skills whose SkillType is PASSIVE.
                passiveLabel.gameObject.SetActive(skill.SkillType == SkillType.PASSIVE);
            }
            layer.SetActive(true);
        }

        /// <summary>
        /// Used for rows left over after all skills are placed. It resets the icon to the sprite
        /// returned for a null skill, clears both skill references so presses do nothing, and hides
        /// the whole layer.
        /// </summary>
        public void ShowEmpty()
        {
            SkillIcon.spriteName = SpriteName.CombatSkillIcon(null);
            SkillIcon.gameObject.SetActive(true);
            WorkerSkillIcon.gameObject.SetActive(false);
            if (passiveLabel != null)
            {
                passiveLabel.gameObject.SetActive(false);
            }
            SkillName.text = string.Empty;

            CombatSkill = null;
            WorkerSkill = null;
            layer.SetActive(false);
        }

        /// <summary>
        /// Unlike ShowEmpty, this leaves the layer active and only hides both icons, the name and
        /// the passive tag.
        /// </summary>
        public void HideIcon()
        {
            SkillName.text = string.Empty;
            CombatSkill = null;
            WorkerSkill = null;
            if (passiveLabel != null)
            {
                passiveLabel.gameObject.SetActive(false);
            }
            SkillIcon.gameObject.SetActive(false);
            WorkerSkillIcon.gameObject.SetActive(false);
        }
    }

    [Serializable]
    public class MonsterInfoPanel
    {
        public UILabel DeckCost;
        public UILabel MonsterName;
        public UILabel MonsterStory;
        public UILabel Hp;
        public UILabel AttackPower;
        public UILabel Diligency;
        public UILabel CriticalAttackRate;
        public UILabel CriticalAttackFactor;
        public SkillPanel[] Skills;

        [Serializable]
        public class BaitCardList : ListView<BaitCard, BaitCollectionData>
        {
            public Vector3 BaitCardScale;

            protected override void InitItem(BaitCard card, BaitCollectionData bait)
            {
                card.transform.localScale = BaitCardScale;
                card.BaitCollectionData = bait;
            }
        }

        public BaitCardList BaitList;

        /// <summary>
        /// Stats come from simpleMonster, which already reflects the awaken and display-type
        /// choice. Cost, name, story, skills and baits come from the collection record itself.
        /// </summary>
        public void Show(MonsterCollectionData monster, SimpleMonster simpleMonster, MonsterType displayType)
        {
            MonsterStat stat = simpleMonster.monsterStat;
            DeckCost.text = monster.deckCost.ToString();
            MonsterName.text = monster.monsterName;
            // Awakened monsters get a black outline offset by (2,2), whose colour Update then
            // animates.
            if (monster.awaken)
            {
                MonsterName.effectStyle = UILabel.Effect.Outline;
                MonsterName.effectColor = Color.black;
                MonsterName.effectDistance = new Vector2(2,2);
            }
            else
            {
                MonsterName.effectStyle = UILabel.Effect.None;
            }

            MonsterStory.text = monster.monsterStory;
            // Whole stats use the N0 format (digit grouping, no decimals). The critical rate is
            // stored as a fraction and shown as a percentage, e.g. 0.125 becomes 12.50.
            Hp.text = stat.hp.ToString("N0");            
            AttackPower.text = stat.attackPower.ToString("N0");
            Diligency.text = stat.diligency.ToString("N0");
            CriticalAttackRate.text = (stat.criticalAttackRate * 100.0).ToString("0.00");
            CriticalAttackFactor.text = stat.criticalAttackFactor.ToString("0.00");

            // sn counts filled rows, and only one of the two loops runs, chosen by displayType.
            // Skills beyond the number of rows are skipped; e.g. 4 combat skills with 3 rows fill
            // rows 0 to 2 and drop the last.
            int sn = 0;
            if (monster.combatSkills != null && displayType == MonsterType.FIGHTER)
            {
                foreach(CombatSkill skill in monster.combatSkills)
                {
                    if (sn < Skills.Length)
                    {
                        Skills[sn++].Show(skill);
                    }
                }
            }

            if (monster.workerSkills != null && displayType == MonsterType.WORKER)
            {
                foreach (WorkerSkill skill in monster.workerSkills)
                {
                    if (sn < Skills.Length)
                    {
                        Skills[sn++].Show(skill);
                    }
                }
            }

            // Unfilled rows are emptied so skills from a previously shown monster or type do not
            // linger.
            for (int i = sn; i < Skills.Length; i++)
            {
                Skills[i].ShowEmpty();
            }

            BaitList.InitList(monster.baits);
        }
    }

    public GameObject CardPrefab;
    public GameObject CardPanel;
    public MonsterInfoPanel MonsterInfo;
    public GameObject NormalMode;
    public GameObject AwakenMode;
    public GameObject monsterAwakenLock;
    public GameObject workerMode;
    public GameObject fighterMode;

    /// <summary>
    /// awaken is this panel's view toggle and is separate from monster.awaken, which decides
    /// whether the toggle may turn it on.
    /// </summary>
    bool awaken = false;
    /// <summary>
    /// Chooses which stat set and skill list Refresh shows. It starts as FIGHTER and is not reset
    /// by Show.
    /// </summary>
    MonsterType displayType = MonsterType.FIGHTER;

    MonsterCard Card;
    MonsterCollectionData monster;
    SimpleMonster simpleMonster;
    
    void Start()
    {     
    }

    /// <summary>
    /// Creates the card once, wires bait clicks to the bait popup and shows the awaken lock object
    /// when monster.awaken is false. It must run before Refresh, which writes to Card.
    /// </summary>
    void Init()
    {
        if (Card == null)
        {
            Card = NGUITools.AddChild(CardPanel, CardPrefab).GetComponent<MonsterCard>();
        }

        MonsterInfo.BaitList.OnClickItem = OnClickBait;

        if (monster != null)
        {
            monsterAwakenLock.SetActive(!monster.awaken);
        }
    }

    void OnClickBait(BaitCard card)
    {
        SceneManager.Popup<BaitInfoPopup>("BaitInfoPopup").Show(card.BaitCollectionData);
    }

    void OnClickToggleAwaken()
    {
        // When monster.awaken is false, the toggle only shows a message popup and never changes
        // the view.
        if (!monster.awaken)
        {
            this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK,
                                        "MONSTERBOOK_NO_AWAKEN", 
                                        null, null);
            return;
        }

        if (!awaken && !monster.awaken) return;

        // Flipping the flag and calling Refresh switches the stats, card and mode objects between
        // the normal and awakened views.
        awaken = !awaken;
        Refresh();
    }

    void OnClickToggleType()
    {
        displayType = displayType == MonsterType.FIGHTER ? MonsterType.WORKER : MonsterType.FIGHTER;
        Refresh();
    }

    void OnClickGenPos()
    {
        SceneManager.Popup<MonsterGenPosPopup>("MonsterGenPosPopup").Show(monster);
    }

    void OnClickStory()
    {
        SceneManager.Popup<MonsterStoryPopup>("MonsterStoryPopup").Show(monster);
    }

    void OnClickEnlarge()
    {
        SceneManager.Popup<MonsterCardPopup>("MonsterCardPopup").Show(monster, awaken);
    }

    /// <summary>
    /// The three press handlers map to the first three skill rows by fixed index, so Skills needs
    /// at least three entries.
    /// </summary>
    void OnPressSkill1()
    {
        ShowSkillPopup(MonsterInfo.Skills[0]);
    }

    void OnPressSkill2()
    {
        ShowSkillPopup(MonsterInfo.Skills[1]);
    }

    void OnPressSkill3()
    {
        ShowSkillPopup(MonsterInfo.Skills[2]);
    }

    void OnReleaseSkill()
    {
    }

    void ShowSkillPopup(SkillPanel skill)
    {
        // A combat skill takes priority; rows cleared by ShowEmpty or HideIcon hold neither, so
        // the press is ignored. ignoreGrade is set on the stored skill object itself before the
        // popup shows it.
        if(skill.CombatSkill != null)
        {   
            skill.CombatSkill.ignoreGrade = true;
            SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(skill.CombatSkill);
        }
        else if(skill.WorkerSkill != null)
        {
            skill.WorkerSkill.ignoreGrade = true;
            SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(skill.WorkerSkill);
        }
    }

    void ResetScrollPosition()
    {
        StartCoroutine(MonsterInfo.BaitList.ResetScrollPosition());
    }

    void Refresh()
    {
        // Everything is rebuilt from monster, awaken and displayType, so monster must be set and
        // Init must have run first. The mode objects are paired so exactly one of each pair is
        // active.
        simpleMonster = monster.ToSimpleMonster(awaken, displayType);
        Card.SimpleMonster = simpleMonster;
        MonsterInfo.Show(monster, simpleMonster, displayType);
        AwakenMode.SetActive(awaken);
        NormalMode.SetActive(!awaken);
        workerMode.SetActive(displayType == MonsterType.WORKER);
        fighterMode.SetActive(displayType == MonsterType.FIGHTER);
    }

    public override void Show(params object[] param)
    {
        // Looks for a child named Ingame under the scene manager. When it exists, its
        // IngameManager is told the large card popup is showing; Hide sends the matching back
        // message.
        Transform Ingame = SceneManager.Instance.transform.FindChild("Ingame");
        if (Ingame != null)
        {
            Ingame.GetComponent<IngameManager>().SendMessage("OnLargeCardPopShow");
        }

        // Each Show starts in the normal view. A missing first argument, or one of the wrong type,
        // leads to Hide without showing anything.
        awaken = false;
        monster = param.Length == 0?null:param[0] as MonsterCollectionData;
        
        if (monster == null)
        {
            Hide(false);
            return;
        }
        Debug.LogWarning(monster.deckCost);
        // A record that already carries both fighter and worker stats is used as it is. Otherwise
        // the full record is requested by monsterNum under a loading popup, and the result arrives
        // through onLoadMonsterData.
        if (monster.fighterStat != null && monster.workerStat != null)
        {
            onLoadMonsterData(monster);
        }
        else
        {
            SceneManager.Instance.Popup("LoadingPopup").ShowProgress<MonsterCollectionData>(ApiRequestFactory.GetMonsterCollectionInformation(monster.monsterNum), onLoadMonsterData, onApiError);
        }
    }

    void onLoadMonsterData(MonsterCollectionData data)
    {
        // A null result hides the panel. Otherwise the loaded record replaces the passed-in one,
        // so later toggles and popups use the complete data.
        if (data != null)
        {
            monster = data;
            Init();
            Refresh();
            base.Show(monster);
            ResetScrollPosition();
        }
        else
        {
            Hide(false);
        }
    }

    bool onApiError(int code, string msg)
    {
        return false;
    }

    public override void Hide(bool onGoBack)
    {
        Transform Ingame = SceneManager.Instance.transform.FindChild("Ingame");
        if (Ingame != null)
        {
            Ingame.GetComponent<IngameManager>().SendMessage("OnLargeCardPopBack");
        }
        base.Hide(onGoBack);
    }

    void OnClickStatInfo()
    {
        SceneManager.Popup("PopupIconInfo").Show(null, null);
    }

    void OnClickHelp()
    {
        SceneManager.Popup("PopupCardInfo").Show(null, null);
    }

    void Update()
    {
        // Runs every frame. The outline animates whenever the record's awaken flag is true,
        // whether or not the awakened view is selected.
        if (monster != null)
        {
            if(monster.awaken)
                AnimateMonsterLabel();
        }
    }

    /// <summary>
    /// Endpoint colours of the outline cycle run by AnimateMonsterLabel.
    /// </summary>
    UnityEngine.Color gradientColor1 = new UnityEngine.Color(0.8980392f, 0.0f, 0.0f, 1.0f);
    UnityEngine.Color gradientColor2 = new UnityEngine.Color(0.28235295f, 0.85490197f, 1.0f, 1.0f);

    void AnimateMonsterLabel()
    {
        if (this.MonsterInfo.MonsterName != null) 
        {
            // PingPong bounces Time.time between 0 and gradientDuration, so t rises from 0 to 1
            // and falls back; with a duration of 1.0, at 1.25 s t is 0.75. MarkAsChangedLite then
            // flags the label so the new effect colour is redrawn.
            float t = Mathf.PingPong(Time.time, BookMonsterInfoPanel.gradientDuration)/gradientDuration;
            this.MonsterInfo.MonsterName.effectColor = Color.Lerp(gradientColor1, gradientColor2, t);
            this.MonsterInfo.MonsterName.MarkAsChangedLite ();
        }
    }
}
