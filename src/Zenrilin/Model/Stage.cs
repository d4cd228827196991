/*
 * Response models for a stage list and a single stage, plus per-stage unlock and tower history
 * data. StageListContainer's level range properties read and write static dictionaries on
 * StageAppearMonsterInfo instead of holding their own.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
    public class StageListContainer
	{
		public List<Stage> stages;
		public List<Stage> hardStages;
		
		public Theme theme;
        /// <summary>
        /// Setting this during deserialization replaces the shared hard-level ranges for every
        /// reader of StageAppearMonsterInfo. Every container instance returns the same dictionary.
        /// </summary>
        public Dictionary<string, string> levelMinMaxHard
        {
            get { return StageAppearMonsterInfo.levelMinMaxHard; }
            set { StageAppearMonsterInfo.levelMinMaxHard = value; }
        }
        public Dictionary<string, string> levelMinMaxNormal
        {
            get { return StageAppearMonsterInfo.levelMinMaxNormal; }
            set { StageAppearMonsterInfo.levelMinMaxNormal = value; }
        }
		
		public bool hardOpen;
		public bool possibleCombat;
		public int remainDailyMissionCount;
		public List<AutoCombatPrice> autoCombatPrice;
	}
	
	public class StageContainer
	{
		public Stage stage;
		public bool possibleCombat;
		public PlayerTowerHistory playerHoleHistory;
	}
	
	public class PlayerTowerHistory
	{
		public long holeHistoryNum;
		public long playerNum;
		public long holeNum;
		public long joinCount;
		public long nep;
		public long tune;
	}
	
	/// <summary>
	/// One entry per theme and stage pair, holding three separate price fields.
	/// </summary>
	public class AutoCombatPrice
	{
		public int themeNum;
		public int stageNum;
		public int price1;
		public int price2;
		public int price3;
	}
	
	public class StageEnableInfo
	{
	    public short stageNum;
	    public short themeNum;
	    public bool unlock;
	}
	
	public class StageMetaData
	{
	    public int id {get;set;}
        public string name {get;set;}
        public string description{get;set;}

        public int positionX {get;set;}
        public int positionY {get;set;}
	}
}
