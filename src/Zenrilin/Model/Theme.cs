/*
 * Theme data models: a theme's description, collection progress, active window as long timestamps
 * and the unlock state of its stages. Also holds display metadata and theme-to-stage lists.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class Theme
	{
		public int themeNum;
		public string themeName;
		public string themeDescription;
		public bool eventTheme;
		public int unlockTier;
		public int totalMonster;
		public int collectedMonster;
		public bool collectionCompleted;
		public long beginDtm;
		public long endDtm;
		public List<StageEnableInfo> stageInfos;
		public bool dailyEvent;
		public bool displayCutScene;
		public TowerInTheSkyInformation hole;
	}
	
	public class ThemeMetaData
	{
	    public int id {get;set;}
	    public string name {get;set;}
        public string description{get;set;}

        public int positionX {get;set;}
        public int positionY {get;set;}
	}

    /// <summary>
    /// stageNums lists stages under themeNum. allStageEffect is kept as a separate flag rather than
    /// derived from the list.
    /// </summary>
    public class ThemeStageInfo
    {
        public short themeNum;
        public List<short> stageNums;
        public bool allStageEffect;
        public string themeName;
    }

}
