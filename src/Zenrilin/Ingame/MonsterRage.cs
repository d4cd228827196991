using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrilin.Ingame
{
	/// <summary>
	/// The monster's rage in a stage: each time its HP falls past a mark (the fight calls Rage) its
	/// attack rises by a tenth for each tier of the player, with the rage sprite and sound; Reset
	/// ends the rage and gives the attack back. rageSkill holds the skills a rage runs.
	/// </summary>
	[Serializable]
	public class MonsterRage
	{
		public List<ISkill> rageSkill = new List<ISkill>();

		CombatPlayManager gameManager;
		int tier;
		int originAttackPower = -1;

		public void Init(CombatPlayManager manager, int playerTier)
		{
			gameManager = manager;
			tier = Math.Max(1, playerTier);
		}

		public void Rage()
		{
			EnemyCombatStat enemy = gameManager.GetEnemyCombatStat();
			if (originAttackPower < 0)
				originAttackPower = enemy.GetAttackPower();
			enemy.SetAttackPower(Mathf.RoundToInt(enemy.GetAttackPower() * (1f + 0.1f * tier)));
			gameManager.SetEnemySkillOption("Rage");
			gameManager.monsterMoveManager.Rage(true);
			gameManager.rageSprite.gameObject.SetActive(true);
			if (gameManager.configSFX)
				AudioSource.PlayClipAtPoint(gameManager.rageWarnSoundOneShot, gameManager.transform.position);
		}

		/// <summary>The rage ends: the monster's attack is what it was before it.</summary>
		public void Reset()
		{
			if (gameManager == null || originAttackPower < 0)
				return;
			gameManager.GetEnemyCombatStat().SetAttackPower(originAttackPower);
			originAttackPower = -1;
			gameManager.ReleaseEnemySkillOption("Rage");
			gameManager.monsterMoveManager.Rage(false);
		}

		public void ResetAll()
		{
			foreach (ISkill skill in rageSkill)
				skill.DeActivate();
			rageSkill.Clear();
			Reset();
		}
	}
}
