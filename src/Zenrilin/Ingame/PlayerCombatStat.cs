/*
 * Builds the player's combat numbers by adding the player's base hp, a constant base attack and
 * each deck monster's hp, attack and critical values, then scaling hp and attack by optional
 * percentage bonuses. Hit point changes go through ModifyHp, which clamps the value and records it
 * again under the key "PH"; the other members read or overwrite single values.
 */
using System.Collections.Generic;

namespace Zenrilin.Ingame
{
    using Zenrilin.Model;

    public class PlayerCombatStat  
    {
        private int currentHp;
        private int maxHp;
        private int attackPower;
        private float criticalRate;
        private float criticalFactor;

		//[TestExpedition] 인게임의 플레이어 정보를 가져오는 부분
        // 플레이어의 기본 hp와 덱의 각 몬스터의 hp, 공격력, 크리티컬을 합산한다
        // 보너스 비율이 있으면 hp와 공격력을 증가시켜준다
        public PlayerCombatStat(CombatIntegrity integrity, List<Monster> playerDecks, Player player, float bonusHpRate, float bonusApRate)
        {
            this.currentHp = player.baseHp;
            this.maxHp = player.baseHp;
            this.attackPower = Support.Constant.PLAYER_BASE_ATTACK_POWER;
            this.criticalRate = 0;
            this.criticalFactor = 0;
            // Critical rate and factor are plain sums over the deck starting from 0, so an empty
            // deck leaves both at 0 and hp at the player's base.
            foreach (var monster in playerDecks)
            {
                this.currentHp += monster.monsterStat.hp;
                this.maxHp += monster.monsterStat.hp;
                this.attackPower += monster.monsterStat.attackPower;
                this.criticalRate += (float)monster.monsterStat.criticalAttackRate;
                this.criticalFactor += (float)monster.monsterStat.criticalAttackFactor;
            }

            // Bonus rates are percentages applied once to the summed totals. For example, 1000 hp
            // with a bonus of 20 gives 1000 * 120 / 100 = 1200 for both current and max hp, and
            // 350 attack with 15 gives 402.5, truncated to 402. Zero or negative rates leave the
            // sums unchanged.
            if (bonusHpRate > 0)
            {
                this.currentHp = this.maxHp = (int)(this.currentHp * (100 + bonusHpRate) / 100);
            }

            if (bonusApRate > 0)
            {
                this.attackPower = (int)(this.attackPower * (100 + bonusApRate) / 100);
            }

            integrity.InitIntegrityValue("PH", this.currentHp);
        }

		//[TestExpedition] 플레이어의 HP를 변경하는데 hp는 최대치를 넘거나 0 미만이 될 수 없다
        public void ModifyHp(CombatIntegrity integrity, int hp)
        {
            if (integrity.IsRightValue("PH", this.currentHp))
            {
                // The sum is held within 0..maxHp, e.g. 1200 max with 1100 plus 300 gives 1200,
                // and nothing changes when IsRightValue rejects the stored hp.
                this.currentHp += hp;
                if (this.currentHp > this.maxHp)
                    this.currentHp = this.maxHp;
                if (this.currentHp < 0)
                    this.currentHp = 0;

                integrity.InitIntegrityValue("PH", this.currentHp);
            }
        }

        public int GetCurrentHp(CombatIntegrity integrity)
        {
            if (integrity.IsRightValue("PH", this.currentHp))
            {
                return this.currentHp;
            }
            else
            {
                return this.currentHp;
            }
        }

        /// <summary>
        /// 팔랑 이벤트에서 추가 데미지를 줄 때를 제외하고는 사용하지 않습니다.
        /// </summary>
        public void SetCurrentHp(CombatIntegrity integrity, int val)
        {
            if (integrity.IsIntegrityValue("PH", currentHp, val))
            {
                currentHp = val;
            }
            else
            {
                currentHp = val;
            }
        }

        public int GetMaxHp()
        {
            return maxHp;
        }

        public void SetMaxHp(int val)
        {
            // Only the cap changes; currentHp may sit above it until the next ModifyHp call clamps
            // it.
            maxHp = val;
        }

        public int GetAttackPower()
        {
            return attackPower;
        }
		
		public void SetAttackPower(int attackPower)
		{
			this.attackPower = attackPower;
		}
		
        public float GetCriticalRate()
        {
            return this.criticalRate;
        }
        public void SetCriticalRate(float val)
        {
            criticalRate = val;
        }
        
        public float GetCriticalFactor()
        {
            return this.criticalFactor;
        }
    }
}
