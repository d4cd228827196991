using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	/// <summary>
	/// How one phase of a fight brings its pads up on the grid. The phase step calls Tic every
	/// GetTicInterval seconds; each kind of combat decides how many pads a tic brings. A pad of an
	/// offence phase may be a critical hit by the player's critical rate, one of a defence phase by
	/// the monster's.
	/// </summary>
	public abstract class ICombat
	{
		protected MonsterPhaseData phaseData;
		protected CombatPlayManager gameManager;
		protected Phase phase;
		protected float playerCriticalRate;
		protected float enemyCriticalRate;
		protected float enemyCriticalFactor;
		protected float playerCriticalFactor;

		public void Init(MonsterPhaseData data, float playerCritical, float enemyCritical, float enemyFactor, float playerFactor, CombatPlayManager manager)
		{
			phaseData = data;
			gameManager = manager;
			phase = data.GetPhaseType();
			playerCriticalRate = playerCritical;
			enemyCriticalRate = enemyCritical;
			enemyCriticalFactor = enemyFactor;
			playerCriticalFactor = playerFactor;
			SetPadIndex();
		}

		/// <summary>Brings up this tic's pads.</summary>
		public abstract void Tic();

		public virtual float GetTicInterval()
		{
			return phaseData.ticInterval > 0 ? (float)phaseData.ticInterval : 1f;
		}

		public MonsterPhaseData GetMonsterPhaseData()
		{
			return phaseData;
		}

		protected List<Pad> Pads
		{
			get { return gameManager.padsList; }
		}

		/// <summary>Numbers the grid's pads by their place in the list.</summary>
		public void SetPadIndex()
		{
			for (int i = 0; i < Pads.Count; i++)
			{
				Pads[i].mIndex = i;
				Pads[i].gameManager = gameManager;
				Pads[i].combatManager = this;
			}
		}

		public int GetLivePadCount()
		{
			return Pads.FindAll(p => p.IsLive()).Count;
		}

		public bool IsExistActivatePad()
		{
			return Pads.Exists(p => p.IsLive());
		}

		public int GetMaxSpecialPad3PopCount()
		{
			return phaseData.maxSpecialPad3PopCount;
		}

		public int GetMaxSpecialPad5PopCount()
		{
			return phaseData.maxSpecialPad5PopCount;
		}

		/// <summary>While a skill's effect plays no pad takes a touch, and their time stands still.</summary>
		public void ChangePadStatusToNone()
		{
			foreach (Pad p in Pads)
				p.ChangeToNone();
		}

		public void ChangePadStatusToBefore()
		{
			foreach (Pad p in Pads)
				p.ChangeToBefore();
		}

		/// <summary>A touch that hit no pad: the combo breaks.</summary>
		public void MissTouch(bool timeOut)
		{
			if (gameManager.phaseChangeSoundEffect != null)
			{
				if (timeOut)
					gameManager.phaseChangeSoundEffect.delaytimeOutCount++;
				else
					gameManager.phaseChangeSoundEffect.failCount++;
			}
			gameManager.InitComboCount();
		}

		/// <summary>The phase is over: its pads go.</summary>
		public void Destory()
		{
			foreach (Pad p in Pads)
				p.Init();
		}

		/// <summary>Brings one pad up on a free place of the grid; false when none is free.</summary>
		protected bool Spawn()
		{
			List<Pad> free = Pads.FindAll(p => !p.IsLive());
			if (free.Count == 0)
				return false;
			Pad pad = free[Random.Range(0, free.Count)];
			PadType type = ChooseType();
			if (type != PadType.NORMAL && gameManager.phaseChangeSoundEffect != null)
				gameManager.phaseChangeSoundEffect.specialPadCount++;
			float critical = phase == Phase.OFFENCE ? playerCriticalRate : enemyCriticalRate;
			float touchTime = phaseData.padTime > 0 ? (float)phaseData.padTime : 3f;
			ISkill longLife = gameManager.combatSkills.Find(s => s != null && s.IsActive() && s is LongLifePad);
			if (longLife != null)
				touchTime *= 1f + (float)longLife.combatSkill.buffEffectStat;
			pad.Generation(phase, type, Random.value < critical, touchTime);
			return true;
		}

		PadType ChooseType()
		{
			if (gameManager.amoebaPopCount < GetMaxSpecialPad3PopCount() && Random.value < gameManager.amoebaAppearRate)
			{
				gameManager.amoebaPopCount++;
				return PadType.AMOEBA_CORE;
			}
			if (gameManager.movingPadPopCount < GetMaxSpecialPad5PopCount() && Random.value < gameManager.movingPadAppearRate)
			{
				gameManager.movingPadPopCount++;
				return PadType.MOVING;
			}
			if (phaseData.specialPads != null && phaseData.specialPads.Count > 0 && Random.value < phaseData.specialPadRate)
				return (PadType)phaseData.specialPads[Random.Range(0, phaseData.specialPads.Count)];
			return PadType.NORMAL;
		}
	}

	/// <summary>Each tic brings one pad, only while fewer than the most pads at once are up.</summary>
	public class CombatTicDependent : ICombat
	{
		public override void Tic()
		{
			if (GetLivePadCount() < Mathf.Max(1, phaseData.maxConcurrentPad))
				Spawn();
		}
	}

	/// <summary>Each tic brings one pad, however many are up.</summary>
	public class CombatTicInDependent : ICombat
	{
		public override void Tic()
		{
			Spawn();
		}
	}

	/// <summary>Each tic brings pads up to the fewest there must be, and one more below the most.</summary>
	public class CombatContinuous : ICombat
	{
		public override void Tic()
		{
			while (GetLivePadCount() < phaseData.minConcurrentPad && Spawn()) { }
			if (GetLivePadCount() < Mathf.Max(1, phaseData.maxConcurrentPad))
				Spawn();
		}
	}

	/// <summary>Each tic shows a whole set of pads at once, once the last set is gone.</summary>
	public class CombatPattern : ICombat
	{
		public override void Tic()
		{
			if (IsExistActivatePad())
				return;
			for (int i = 0; i < Mathf.Max(1, phaseData.maxShowPad); i++)
				if (!Spawn())
					break;
		}
	}
}
