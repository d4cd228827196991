/*
 * Defines advice entries that fire when the scene and check point match and every attached
 * condition passes, plus the condition types they use. SmartAdvice.CheckCondition first filters by
 * scene name and check point. It then pushes the current combat result or stage parameter into
 * CombatCondition and StageCondition instances and asks each condition in turn, stopping at the
 * first false. The other conditions fetch their own data: the inventory from SceneManager, the
 * player from SessionUtil, and a per-player daily combat record that DailyCombatHistory loads from
 * and saves to PlayerPrefs as JSON.
 */
using System.Collections.Generic;

namespace Zenrilin.Model.SmartAdvice
{

public class SmartAdvice
{
    public int id;

    public string descriptionLocalizeKey;

    // 소속 씬 ( scene 이 맞으면 "유닛 획득!" 미션에 포함시킨다.)
    private string sceneName;
    // 체크 시점 ( ENTER, CLEAR )
    private CheckPoint checkPoint;

    // 액션 버튼 이동할 씬
    public string actionScene;

    // 액션 버튼
    public ButtonType buttonType;

    public string actionButtonLabelKey;

    // 조건 체크. 
    private List<ICondition> conditions;
    // 제한시간(초). 0 이면 체크 안함.
    public int timeLimit;

    // 액션 버튼에 전달할 파라미터
    public object parameterObject;

    // 닫기 버튼 사용여부
    public bool closeButton = true;
    public SmartAdvice(int id, string description="", string scene="", CheckPoint checkPoint=CheckPoint.ENTER, ButtonType type=ButtonType.NONE, string actionScene="", string actionButtonLabelKey="", object parameter = null, ICondition[] conditions = null, int timeLimit=0, bool closeButton = true)
    {
        this.id = id;
        this.sceneName = scene;
        // With no description key given, one is built from the id padded to at least two digits:
        // id 7 gives ADVICE_ID_07, while id 123 keeps all three digits.
        this.descriptionLocalizeKey = string.IsNullOrEmpty(description) ? string.Format("ADVICE_ID_{0:00}", id) : description;
        
        // When no conditions are passed the list stays null, and CheckCondition then returns
        // false, so such an advice never fires.
        if( conditions != null )
        {
            this.conditions = new List<ICondition>(conditions);
        }

        this.checkPoint = checkPoint;
        this.buttonType = type;
        this.actionScene = actionScene;
        this.parameterObject = parameter;
        // The button label key follows the same id pattern with a _BUTTON suffix, for example
        // ADVICE_ID_07_BUTTON.
        this.actionButtonLabelKey = string.IsNullOrEmpty(actionButtonLabelKey) ? string.Format("ADVICE_ID_{0:00}_BUTTON", id) : actionButtonLabelKey;
        this.timeLimit = timeLimit;
        this.closeButton = closeButton;
    }

    /// <summary>
    /// Returns true only when the scene and check point match and every condition passes; result
    /// and param reach only CombatCondition and StageCondition, and each of those fails when its
    /// value is null.
    /// </summary>
    public bool CheckCondition(string scene, CheckPoint checkPoint, CombatResult result = null, StageStartParam param = null)
    {
        // checkPoint 도 체크해서 비교해야함.
        if ((!string.IsNullOrEmpty(sceneName) && 
            scene.ToLower() != this.sceneName.ToLower()) ||
            this.checkPoint != checkPoint)
        {
            // An empty sceneName matches any scene, compared case-insensitively otherwise, while
            // the check point must always match exactly; scene must be non-null whenever sceneName
            // is set, since it is lowered directly.
            return false;
        }

        if (conditions == null)
        {
            return false;
        }

        foreach (ICondition condition in conditions)
        {
            // Inputs are written into the condition objects on every call, so they hold the latest
            // values; passing null replaces an earlier result or parameter.
            if (condition is CombatCondition)
            {
                CombatCondition combatCondition = (CombatCondition)condition;
                combatCondition.SetCombatResult(result);
            }
            else if (condition is StageCondition)
            {
                StageCondition stageCondition = (StageCondition)condition;
                stageCondition.SetParameter(param);
            }
           

            // Evaluation stops at the first failing condition, so later conditions get neither
            // their inputs nor a check, and a later CombatHistoryCondition does not load the
            // history.
            if (condition.CheckCondition() == false)
            {
                return false;
            }
        }

        return true;
    }

}

/// <summary>
/// Tests the SceneManager inventory against each predicate; it fails when there is no SceneManager
/// or inventory, and passes with zero predicates whenever an inventory exists.
/// </summary>
public class InventoryCondition : ICondition
{
    private List<System.Predicate<Inventory>> conditions;

    public InventoryCondition(params System.Predicate<Inventory>[] exps)
    {
        conditions = new List<System.Predicate<Inventory>>(exps);
    }

    public bool CheckCondition()
    {
        if( SceneManager.Instance == null || SceneManager.Instance.Inventory == null )
        {
            return false;
        }

        Inventory inven = SceneManager.Instance.Inventory;
        foreach (System.Predicate<Inventory> condition in conditions)
        {
            if (condition.Invoke(inven) == false)
            {
                return false;
            }
        }

        return true;
    }


}



/// <summary>
/// 전투 기록
/// </summary>
public class CombatHistory
{
    public int countWin;
    public int countLose;

    public CombatHistory()
    {
    }

    public int CountAll()
    {
        return this.countWin + this.countLose;
    }
}

/// <summary>
/// A per-day record of battle outcomes, split into battles with and without bait, plus a streak of
/// battles that failed to get the target; it is stored under a per-player PlayerPrefs key.
/// </summary>
[System.Serializable]
public class DailyCombatHistory
{
    /// <summary>
    /// 시작 날짜. 날짜가 바뀌면 새로 기록
    /// </summary>
    public System.DateTime date;

    /// <summary>
    /// 쌓기로 했을 때의 전투 기록
    /// </summary>
    public CombatHistory withBait;

    /// <summary>
    /// 안 쌓기로 했을 때의 전투 기록
    /// </summary>
    public CombatHistory withoutBait;

    /// <summary>
    /// 연속하여 찾지 못한 숫자
    /// </summary>
    public int noTargetMonster;



    /// <summary>
    /// Only the date is set here; withBait and withoutBait stay null until assigned, as Load does,
    /// and every count method reads both.
    /// </summary>
    public DailyCombatHistory()
    {
        this.date = System.DateTime.Now.Date;

    }

    /// <summary>
    /// The count methods add up both buckets: 3 wins with bait, 1 win without and 2 losses give
    /// WinCount 4 and Count 6.
    /// </summary>
    public int WinCount()
    {
        return this.withBait.countWin + this.withoutBait.countWin;
    }
    public int LoseCount()
    {
        return this.withBait.countLose + this.withoutBait.countLose;
    }
    public int WithoutBaitCount()
    {
        return this.withoutBait.countWin + this.withoutBait.countLose;
    }
    public int Count()
    {
        return this.withBait.CountAll() + this.withoutBait.CountAll();
    }

    /// <summary>
    /// 전투 결과 추가. 
    /// 전투 결과가 null 인 경우가 있으니 null 체크를 먼저 잘 해줄것!
    /// </summary>
    /// <param name="combatResult"></param>
    public void AddHistory(CombatResult combatResult)
    {
        
        // A null result returns without saving anything.
        if (combatResult == null)
        {
            return;
        }

        // A given-up battle adds no win or loss and leaves the streak untouched, but the record is
        // still saved below.
        if (combatResult.giveUp == false)
        {
            CombatHistory c = combatResult.baitUsed == true ? this.withBait : this.withoutBait;

            if (combatResult.IsWinning())
            {
                c.countWin++;
            }
            else
            {
                c.countLose++;
            }
        
            // noTargetMonster counts consecutive battles that failed to get the target and resets
            // to 0 after any battle that did get it.
            if( combatResult.isFailToGetTarget )
            {
                this.noTargetMonster++;
            }
            else
            {
                this.noTargetMonster = 0;
            }
            UnityEngine.Debug.Log("CombatHistoryAdded win: " + this.WinCount().ToString() + ", lose: " + this.LoseCount().ToString());


        }
        this.Save();
    }

    /// <summary>
    /// Does nothing when SessionUtil finds no player, so nothing is persisted in that case.
    /// </summary>
    public void Save()
    {
        Player player = Zenrilin.Util.SessionUtil.FindPlayer();
        if (player == null)
        {
            return;
        }

        // The key includes the player number, so each player keeps a separate record, for example
        // combat-history-42.
        string key = string.Format("combat-history-{0}", player.playerNum);
        UnityEngine.PlayerPrefs.SetString(key, LitJson.JsonMapper.ToJson(this));
        UnityEngine.PlayerPrefs.Save();

    }

    /// <summary>
    /// Returns null without a player; otherwise returns today's record, making a new one with empty
    /// buckets when none is stored, the stored one is from another day, or parsing fails, and
    /// always saves before returning.
    /// </summary>
    public static DailyCombatHistory Load()
    {
        Player player = Zenrilin.Util.SessionUtil.FindPlayer();
        if (player == null)
        {
            return null;
        }

        DailyCombatHistory history = null;
        string key = string.Format("combat-history-{0}", player.playerNum);
        if (UnityEngine.PlayerPrefs.HasKey(key))
        {
            try
            {
                history = LitJson.JsonMapper.ToObject<DailyCombatHistory>(UnityEngine.PlayerPrefs.GetString(key));
                // 날짜가 다르면 리셋!
                if (history.date.Date != System.DateTime.Now.Date)
                {
                    // A record from an earlier local date is deleted, so the counts restart each
                    // day.
                    UnityEngine.PlayerPrefs.DeleteKey(key);

                    history = null;
                }
            }
            catch
            {
                // Any parse error discards the stored value, and the new record saved below
                // overwrites it.
                history = null;
                
            }
        }
        if (history == null)
        {
            history = new DailyCombatHistory();
            history.withBait = new CombatHistory();
            history.withoutBait = new CombatHistory();
        }

        // 저장
        history.Save();
        return history;
    }
}

/// <summary>
/// Loads today's history on every check, which also writes it back to PlayerPrefs, then requires
/// every predicate to hold.
/// </summary>
public class CombatHistoryCondition : ICondition
{
    private List<System.Predicate<DailyCombatHistory>> conditions;

    /// <summary>
    /// Holds only the record from the most recent check; each call replaces it.
    /// </summary>
    private DailyCombatHistory history;
    public CombatHistoryCondition(params System.Predicate<DailyCombatHistory>[] exps)
    {
        conditions = new List<System.Predicate<DailyCombatHistory>>(exps);
    }

    public bool CheckCondition()
    {
        history = DailyCombatHistory.Load();
        if( history == null )
        {
            return false;
        }

        foreach (System.Predicate<DailyCombatHistory> condition in conditions)
        {
            if (condition.Invoke(history) == false)
            {
                return false;
            }
        }

        return true;
    }


}


/// <summary>
/// Predicates run against the parameter last given to SetParameter; with none given, the check
/// fails.
/// </summary>
public class StageCondition : ICondition
{
    private List<System.Predicate<StageStartParam>> conditions;
    private StageStartParam param;


    public StageCondition(params System.Predicate<StageStartParam>[] exps)
    {
        conditions = new List<System.Predicate<StageStartParam>>(exps);
    }


    public void SetParameter(StageStartParam p)
    {
        this.param = p;
    }

    public bool CheckCondition()
    {
        if (param == null)
        {
            return false;
        }
        foreach (System.Predicate<StageStartParam> condition in conditions)
        {
            if (condition.Invoke(this.param) == false)
            {
                return false;
            }
        }

        return true;
    }
}

/// <summary>
/// Predicates run against the result last given to SetCombatResult; a null result makes the check
/// fail.
/// </summary>
public class CombatCondition : ICondition
{
    private List<System.Predicate<CombatResult>> conditions;

    private CombatResult result;

    public CombatCondition(params System.Predicate<CombatResult>[] exps)
    {
        conditions = new List<System.Predicate<CombatResult>>(exps);

    }


    public void SetCombatResult(CombatResult r)
    {
        this.result = r;
    }
    public bool CheckCondition()
    {
        if( result == null )
        {
            return false;
        }
        foreach (System.Predicate<CombatResult> condition in conditions)
        {
            if (condition.Invoke(this.result) == false)
            {
                return false;
            }
        }

        return true;
    }
}


/// <summary>
/// The player is looked up at check time, and no player means the check fails.
/// </summary>
public class PlayerCondition : ICondition
{
    private List<System.Predicate<Player>> conditions;

    public PlayerCondition(params System.Predicate<Player>[] exps)
    {
        conditions = new List<System.Predicate<Player>>(exps);

    }

    public bool CheckCondition()
    {
        Player player = Zenrilin.Util.SessionUtil.FindPlayer();
        if( player == null )
        {
            return false;
        }

        foreach(System.Predicate<Player> condition in conditions)
        {
            if( condition.Invoke(player) == false )
            {
                return false;
            }
        }

        return true;
    }
}

}
