/*
 * Shows the monster collection grid. Start fetches the collection list through a loading popup;
 * when it arrives, it fills the grid, sets the captured-count label and enables the slide-in
 * tween, which OnEnable replays on later activations. A theme and stage filter chosen in a stage
 * selection popup rebuilds the grid from the full list, and the sort button toggles between name
 * and rarity order. Tapping or long-pressing a visible card opens the monster detail panel with
 * its record.
 */
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;
using UnityEngine;

[AddComponentMenu("Zeus/Panel/MonsterBookPanel")]
public class MonsterBookPanel : PanelBase
{
    public MonsterGridView GridView;
    public UILabel FilterLabel;
    public StringFormat CapturedMonster;
	public TweenPosition SlideAnim;

    public GameObject SortByName;
    public GameObject SortByRarity;
    
    int filterTheme = 0;
    int filterStage = 0;   
    CollectionInfo collectionInfo;
    MonsterField sortBy = MonsterField.MONSTER_NAME;

    IEnumerator Start()
    {     

        // Start is a coroutine, so it waits for the request to finish. If no result is stored,
        // collectionInfo stays null, the grid is not filled and the tween is not enabled.
        yield return SceneManager.Popup("LoadingPopup").ShowProgress<CollectionInfo>(ApiRequestFactory.GetCollectionList(0, 0), 
            r =>
            {
                collectionInfo = r;
            });

        if (collectionInfo != null)
        {
            InitList();
            SlideAnim.enabled = true;
        }
    }

    void OnEnable()
    {
        // SlideAnim.enabled doubles as a flag that the data has loaded, so the slide only replays
        // after the first successful load.
        if (SlideAnim.enabled)
        {
            SlideAnim.Reset();
            SlideAnim.Play(true);
        }
    }

    void OnClickCard(MonsterGridViewItem card)
    {
        // Cards whose SimpleMonster is not visible ignore both taps and long presses.
        if (!card.SimpleMonster.visible)
            return;
        SceneManager.ShowPanel("BookMonsterInfoPanel", card.MonsterCollectionData);
    }

    /// <summary>
    /// Null cards compare as null monsters, using the comparison order stored for the current
    /// sortBy field.
    /// </summary>
    int CompareMonster(MonsterCard card1, MonsterCard card2)
    {
        SimpleMonster obj1 = card1 == null?null as SimpleMonster:card1.SimpleMonster;
        SimpleMonster obj2 = card2 == null?null as SimpleMonster:card2.SimpleMonster;

        return SimpleMonster.Compare(obj1, obj2, SimpleMonster.SortOrder[sortBy]);
    }

    void InitList()
    {     
        if (collectionInfo != null)
        {
            CapturedMonster.Format(collectionInfo.captureMonsterCount, collectionInfo.monsterCount);
            GridView.OnClickItem = OnClickCard;
            GridView.OnLongPressItem = OnClickCard;
            GridView.InitList(collectionInfo.monsters, sortBy, true);
        }
    }

    bool MonsterFilter(MonsterCollectionData monster)
    {
        // Theme 0 means no filter, and stage 0 means any stage in the theme. For example, theme 3
        // with stage 0 keeps every monster with an appearTheme numbered 3, while theme 3 with
        // stage 2 also needs stage 2 in that theme's stageNums. Monsters without appearThemes pass
        // only when the theme is 0.
        bool filter = filterTheme == 0;
        if (!filter && monster.appearThemes != null)
        {
            filter = monster.appearThemes.Find(e => e.themeNum == filterTheme &&
                (filterStage == 0 || e.stageNums.Contains((short)filterStage))) != null;
        }
        return filter;
    }

    void SetFilter(string filterName, short themeNum, short stageNum)
    {
        filterTheme = themeNum;
        filterStage = stageNum;
        FilterLabel.text = filterName;
        // Filtering always starts from the full monster list, so a new filter replaces the
        // previous one instead of narrowing it.
        GridView.InitList(collectionInfo.monsters.FindAll(MonsterFilter), sortBy, true);
    }

    void OnClickFilter()
    {
        if (collectionInfo == null) return;
        SceneManager.Popup<StageSelectPopup>("StageSelectPopup").Show((n, t, s) => SetFilter(n, t, s), true);
    }

    void OnClickSort()
    {
        // Sorting only updates the two indicator objects and GridView.SortBy, and does not call
        // InitList itself.
        sortBy = sortBy == MonsterField.MONSTER_NAME ? MonsterField.MONSTER_RARITY : MonsterField.MONSTER_NAME;
        SortByName.SetActive(sortBy == MonsterField.MONSTER_NAME);
        SortByRarity.SetActive(sortBy == MonsterField.MONSTER_RARITY);
        GridView.SortBy = sortBy;
    }
}
