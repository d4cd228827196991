/*
 * Holds the enemy side's combat numbers: hit points, attack power and critical values. They come
 * from one Enemy, from a running raid's status, or from hp summed over a list of enemies. The
 * constructors, SetEnemy and ModifyHp each follow a change to currentHp with InitIntegrityValue
 * under the key "EH". ModifyHp and GetCurrentHp act only when IsRightValue for that key returns
 * true.
 */
using System.Collections.Generic; 

namespace Zenrilin.Ingame
{
    using Zenrilin.Model;

	public class EnemyCombatStat
    {
        private PlayType                playType;
        private long                    currentHp;
        private long                    maxHp;
        private int                     attackPower;
        private float                   criticalRate;
        private float                   criticalFactor;
        public  bool                    isUnique;

        public EnemyCombatStat(CombatIntegrity integrity, Enemy enemy, PlayType type, RaidRunningStatus raidRunningStatus = null)
        {
            this.playType = type;

            // With a raid status the fight resumes part way through. Current hp is the monster's
            // hp minus damage plus healing, e.g. 1000 - 300 + 50 = 750 against a max of 1000, and
            // attack power comes from the status instead of the Enemy.
            if (raidRunningStatus == null)
            {
                this.currentHp = UnityEngine.Mathf.RoundToInt((float)enemy.hp);

                this.maxHp = this.currentHp;
                this.attackPower = UnityEngine.Mathf.RoundToInt((float)enemy.attackPower);
            }
            else
            {
                this.currentHp = raidRunningStatus.monsterHp - raidRunningStatus.damage + raidRunningStatus.healHp;
                this.maxHp = raidRunningStatus.monsterHp;
                this.attackPower = raidRunningStatus.monsterAp;
            }

            this.criticalRate = (float)enemy.criticalAttackRate;
            this.criticalFactor = (float)enemy.criticalAttackFactor;
            this.isUnique = enemy.unique;

            integrity.InitIntegrityValue("EH", this.currentHp);
        }

		//[TestExpedition] 몬스터들의 HP 합계를 최대 HP, 현재 HP로 넣어주고, 첫 몬스터의 공격력, 크리티컬 정보를 설정한다
        public EnemyCombatStat(CombatIntegrity integrity, List<Enemy> enemys, PlayType type)
        {
            // set playType
            this.playType = type;

            // init enemy hp
            var eHpSum = 0;
            // Sums every enemy's hp, e.g. 100 and 200 give 300. SetEnemy below keeps this total
            // only for ESSENCE_DUNGEON and otherwise replaces it with the first enemy's hp; an
            // empty list fails at enemys[0].
            foreach (var monster in enemys)
            {
                eHpSum += monster.hp;
            }
            this.maxHp = this.currentHp = eHpSum;

            // set et.al
            this.SetEnemy(integrity, enemys[0], type);

            integrity.InitIntegrityValue("EH", this.currentHp);
        }

        //[TestExpedition] 몬스터의 공격력, 목숨, 크리티컬 정보를 이닝게임매니저에서 넣어준다
        // playType이 ESSENCE_DUNGEON인 경우 현재 목숨은 유지한다
        public void SetEnemy(CombatIntegrity integrity, Enemy enemy, PlayType type)
        {
            // Outside ESSENCE_DUNGEON, current and max hp reset to this enemy's rounded hp. In
            // ESSENCE_DUNGEON the current pool carries over, while attack and critical values
            // still switch to the new enemy.
            if (type != PlayType.ESSENCE_DUNGEON)
            {
                this.currentHp = UnityEngine.Mathf.RoundToInt((float)enemy.hp);
                this.maxHp = this.currentHp;
            }
            this.attackPower = UnityEngine.Mathf.RoundToInt((float)enemy.attackPower);
            this.criticalRate = (float)enemy.criticalAttackRate;
            this.criticalFactor = (float)enemy.criticalAttackFactor;
            this.isUnique = enemy.unique;

            integrity.InitIntegrityValue("EH", this.currentHp);
        }

        public void ModifyHp(CombatIntegrity integrity, int hp)
        {
            if (integrity.IsRightValue("EH", this.currentHp))
            {
                // Positive values heal and negative values damage, and the result is clamped to
                // 0..maxHp, e.g. 50 plus -80 gives 0.
                this.currentHp += hp;
                if (this.currentHp > this.maxHp)
                    this.currentHp = this.maxHp;
                if (this.currentHp < 0)
                    this.currentHp = 0;

                integrity.InitIntegrityValue("EH", this.currentHp);
            }
        }

        public long GetCurrentHp(CombatIntegrity integrity)
        {
            if (integrity.IsRightValue("EH", this.currentHp))
            {
                return this.currentHp;
            }
            else
            {
                return 0;
            }
        }

        public long GetMaxHp()
        {
            return maxHp;
        }

        public int GetAttackPower()
        {
            return attackPower;
        }

        public float GetCriticalRate()
        {
            return criticalRate;
        }

        public float GetCriticalFactor()
        {
            return criticalFactor;
        }

        public void SetAttackPower(int val)
        {
            attackPower = val;
        }

        public void SetCurrentHp(CombatIntegrity integrity, long val)
        {
            // Assigns only when IsIntegrityValue accepts the old and new values, and unlike
            // ModifyHp it does not call InitIntegrityValue afterwards.
            if (integrity.IsIntegrityValue("EH", currentHp, val))
            {
                currentHp = val;
            }
        }
    }
}
