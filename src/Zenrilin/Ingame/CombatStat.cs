using System;
using System.Collections.Generic;

namespace Zenrilin.Ingame
{
    using Zenrilin.Model;
    
	/// <summary>
	/// Drives the current enemy's phase sequence and builds the ICombat matching each phase's
	/// combat type.
	/// </summary>
	public class CombatStat
    {
        private ICombat                     combat;
        private Enemy                       enemy;

        private List<MonsterPhaseData>      originPhaseDatas;

        //[TestExpedition] Enemy 의 최대 크기를 전역변수화
        private int                         padSize;

        //[TestExpedition] 이닝게임매니저-대전과 대미궁은 상속관계, 둘다 CombatPlayMnager를 상속하기때문에 CombatPlayManager로 넣어줍니다.
        private CombatPlayManager           gameManager;

        //[TestExpedition] phaseCount: 현재 몬스터의 패턴수치, cycleCount: 패턴의 싸이클, phaseTime: 패턴의 시간간격
        private int                         phaseCount;
        private int                         cycleCount;
        public float                        phaseTime;

        //[TestExpedition] beforePhase: 몬스터의 이전 패턴, currentPhase: 몬스터의 패턴
        private Phase                       beforePhase;
        private Phase                       currentPhase;


        //[TestExpedition] CombatStat 생성자: enemy에 어떠한 몬스터 인지를 정해주고, gameManager에 CombatPlayManager형의 클래스를 받아온다
        // [처리사항] CombatStat을 Init 시킨다.
        public CombatStat(Enemy enemy, CombatPlayManager gameManager)
        {
            this.enemy              = enemy;
            this.gameManager        = gameManager;
            phaseCount              = 0;
            cycleCount              = 0;

			//[TestExpedition] gameManager가 RaidCombatManager일 경우 레이드용 페이즈 데이터를 몬스터페이즈 데이터에 셋을 해준다
            if (this.gameManager is RaidCombatManager)
            {
                // This must happen before InitCombat, which reads monsterPhaseDatas.
                this.enemy.monsterPhaseDatas = this.enemy.raidMonsterPhaseData;
            }
            InitCombat();
        }

        //[TestExpedition] 페이즈 데이터를 currentPhase에 넣어준다
        // 현재 페이즈에 대한 phaseTime을 설정해주고 페이즈 시간 또는 tic interval에 대한 정보를 전달해준다
        // 
        // [처리사항]
        // 1.currentPhase 에 MonsterPhaseData 내에 phase_type 내용을 넣어줌
        // 2.phaseTime 을 설정해줌 (최소 3초)
        // 3.MonsterPhaseData 내에 CombatType 내용을 보고 combat의 성향을 결정 (Tic dependent, Tic independent, Pattern, Continuous)
        // 4.gameManager 의 모든 Pad 에 combat 을 설정해준다.
        // 5.MonsterPhaseData 를 불러와 CombatManager를 초기화 시킨다.
        private void InitCombat()
        {
            // Amoeba and moving-pad counters restart with every phase.
            gameManager.amoebaPopCount          = 0;
            gameManager.amoebaAppearRate        = 0;
            gameManager.movingPadPopCount       = 0;
            gameManager.movingPadAppearRate     = 0;

            var   phaseData     = enemy.monsterPhaseDatas[phaseCount];
            currentPhase        = phaseData.GetPhaseType();
            // Phase time has a floor of 3 seconds. For example, 1.5 becomes 3.
            phaseTime           = (float)phaseData.phaseTime < 3f ? 3f : (float)phaseData.phaseTime;
        
            switch (phaseData.GetCombatType())
            {
                case CombatType.TIC_DEPENDENT:
                    combat           = new CombatTicDependent();
                    break;
                case CombatType.TIC_INDEPENDENT:
                    combat           = new CombatTicInDependent();
                    break;
                case CombatType.CONTINUOUS:
                    combat           = new CombatContinuous();
                    break;
                case CombatType.PATTERN:
                    combat           = new CombatPattern();
                    break;
            }

			//[TestExpedition] 각 Pad에 현재 combat을 설정한다
            foreach (Pad pad in gameManager.padsList)
            {
                // Every pad gets the new combat before its Init runs.
                pad.combatManager = combat;
            }

			//[TestExpedition] combat클래스를 초기화 시키고 페이즈 데이터와 크리티컬 정보를 넘겨준다
            combat.Init(phaseData, gameManager.GetPlayerCombatStat().GetCriticalRate(), (float)enemy.criticalAttackRate, (float)enemy.criticalAttackFactor, gameManager.GetPlayerCombatStat().GetCriticalFactor(), gameManager);
        }

        public ICombat GetCombat()
        {
            return combat;
        }

        public int GetCombatTime()
        {
            return enemy.combatSec;
        }

        //[TestExpedition] 페이즈의 시간을 받아온다: 최소시간은 3초로 설정
        public float GetPhaseTime()
        {
            var phaseData = enemy.monsterPhaseDatas[phaseCount];
            switch (phaseData.GetCombatType())
            {
                case CombatType.TIC_DEPENDENT:
                case CombatType.TIC_INDEPENDENT:
                case CombatType.CONTINUOUS:
                    if(cycleCount > 1)
                        return (float)phaseData.phaseTime < 3f ? 3f : (float)phaseData.phaseTime;
                    else
                        return (float)phaseData.phaseTime < 3f ? 3f : (float)phaseData.phaseTime;
                case CombatType.PATTERN:
                    return (float)phaseData.phaseTime < 3f ? 3f : (float)phaseData.phaseTime;
            }
            return 0f;
        }

        //[TestExpedition] Tic이라는 개념은 borad 판에 있는 pad 하나를 생성하는 시간을 의미한다
        // 즉 각각의 전투성향 마다 Tic interval 시간이 다를 수 있다
        public float GetTicInterval()
        {
            var phaseData = enemy.monsterPhaseDatas[phaseCount];
            switch (phaseData.GetCombatType())
            {
                case CombatType.TIC_DEPENDENT:
                case CombatType.TIC_INDEPENDENT:
                case CombatType.CONTINUOUS:
                case CombatType.PATTERN:
                    return combat.GetTicInterval();
            }
            return 0f;
        }
    
        //[TestExpedition] 페주즈의 각 페이즈 (공격 페이즈, 방어 페이즈)의 인터발을 가져온다
        public float GetPhaseInterval()
        {
            var   phaseData = enemy.monsterPhaseDatas[phaseCount];
            return (float)phaseData.phaseInterval;
        }

        //[TestExpedition] 페이즈를 바꾸어주는데 만약 페이즈 횟수가 몬스터의 페이즈 횟수와 같아지면 싸이클 페이지를 하나 늦려준다.
        // 즉, 5초 10초 15초 3번 반복의 패턴을 가진 몬스터가 20초가 넘어가는 시점에 cycle 값이 증가하게 되는 것이다
        public void PhaseChange()
        {
            combat.Destory();
            beforePhase = enemy.monsterPhaseDatas[phaseCount].GetPhaseType();
            gameManager.beforePhase = beforePhase;
            // Wrapping past the last phase counts one cycle. For example, with 3 phases, index 2
            // goes to 3, cycleCount increases and the index becomes 0.
            phaseCount++;
            if (phaseCount == enemy.monsterPhaseDatas.Count)
                cycleCount++;

            phaseCount = phaseCount%enemy.monsterPhaseDatas.Count;

            currentPhase = enemy.monsterPhaseDatas[phaseCount].GetPhaseType();
            InitCombat();
        }

        //현재 phase(phaseCount)를 제외한 phase 중 하나를 무작위로 셋팅한다.
        public void RetryPhaseChange()
        {
            combat.Destory();
            beforePhase = enemy.monsterPhaseDatas[phaseCount].GetPhaseType();

            var remainIndexes = new List<int>();
            for (int i = 0; i < enemy.monsterPhaseDatas.Count; i++)
            {
                if (phaseCount != i)
                {
                    remainIndexes.Add(i);
                }
            }
            // With a single phase there is no other choice, so the same phase is picked again.
            if (remainIndexes.Count == 0) remainIndexes.Add(phaseCount);
            var random = UnityEngine.Random.Range(0, remainIndexes.Count);
            phaseCount = remainIndexes[random];

            currentPhase = enemy.monsterPhaseDatas[phaseCount].GetPhaseType();
            InitCombat();
        }

        public void EndCombat()
        {
            combat.Destory();
        }

        /// <summary>
        /// Returns the new phase only on an offence/defence switch; otherwise it returns null.
        /// </summary>
        public Phase? GetModifyPhaseType()
        {
            if (beforePhase == Phase.OFFENCE && currentPhase == Phase.DEFENCE)
            {
                return Phase.DEFENCE;
            }
            else if (beforePhase == Phase.DEFENCE && currentPhase == Phase.OFFENCE)
            {
                return Phase.OFFENCE;
            }
            else
                return null;
        }
        
        public Phase GetCurrentPhase()
        {
            return currentPhase;
        }

        public Phase GetBeforePhase()
        {
            return beforePhase;
        }

        //[TestExpedition] 몬스터의 번호, 레벨, 등급, 이름, 공격력, 크리티컬 확률을 출력시켜주는 표시문
        public string GetEnemyDebugData()
        {
            string str =
                "No." + enemy.monsterNum + " : lv." + enemy.level + " " + enemy.monsterGrade + "_" +
                enemy.monsterName + "\nAttackPower : " + gameManager.enemyCombatStat.GetAttackPower()+"\nCritRate : "+enemy.criticalAttackRate+"\n";

            return str;
        }
    }
}
