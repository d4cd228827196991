/*
 * Starts a stage fight as a given account and checks the fight's rules by driving input and the
 * frame loop. Touchable finds a live normal pad of the given phase whose status allows a touch.
 * The tests tap such a pad, leave a defence pad alone, swipe a slice pad made on demand, fire a
 * skill, or apply and then remove a passive boost. Each test then reads the counts and hit points
 * that the fight keeps.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Ingame;
using Zenrilin.Model;

/// <summary>The rules a fight rests on: pads, missiles and skills, in a stage's fight.</summary>
public class FightTests : GameTest
{
	public FightTests(ServerFixture fixture) : base(fixture, "fighter") { }

	static Pad Touchable(IngameManager fight, Phase phase)
	{
		return fight.padsList.FirstOrDefault(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY && p.phaseType == phase && p.padType == PadType.NORMAL);
	}

	static long EnemyHp(IngameManager fight) { return fight.enemyCombatStat.GetCurrentHp(fight.integrity); }

	[Fact]
	public void APadTouchedInTimeBreaksAndAddsComboAndDamage()
	{
		IngameManager fight = StartStage("tapper");
		Pad pad = null;
		// The assignment inside the lambda keeps the pad found on the frame when Until stops.
		Until(() => (pad = Touchable(fight, Phase.OFFENCE)) != null, "a pad to touch");
		long hp = EnemyHp(fight);

		Input.Tap(pad.screenPos.x, pad.screenPos.y);
		// Runs one second of game time before the counts and enemy HP are checked.
		PlayerLoop.RunSeconds(1);

		Assert.Equal(1, fight.combatResult.GetOffencePadClearCount());
		Assert.Equal(1, fight.GetComboCount());
		Assert.True(EnemyHp(fight) < hp);
	}

	[Fact]
	public void ADefencePadLeftAloneHurtsThePlayer()
	{
		IngameManager fight = StartStage("idler");
		Until(() => Touchable(fight, Phase.DEFENCE) != null, "a defence pad");
		int hp = fight.playerCombatStat.GetCurrentHp(fight.integrity);

		// Nothing is tapped; the wait ends only once the player's HP falls, and the defence clear
		// count must still be 0.
		Until(() => fight.playerCombatStat.GetCurrentHp(fight.integrity) < hp, "the missile's hit");
		Assert.Equal(0, fight.combatResult.GetDefencePadClearCount());
	}

	[Fact]
	public void ASwipeAcrossASlicePadInItsDirectionBreaksIt()
	{
		IngameManager fight = StartStage("slicer");
		Until(() => fight.stageStatus == StageStatus.PHASE && fight.combatStat.GetCurrentPhase() == Phase.OFFENCE, "the attack phase");
		// A pad that is not live is reused, and Generation turns it into a slice pad for the
		// offence phase.
		Pad pad = fight.padsList.First(p => !p.IsLive());
		pad.Generation(Phase.OFFENCE, PadType.SLICE, false, 5f);
		Until(() => pad.status == PadStatus.POSSIBLE_TOUCH_DELAY, "the slice pad");

		float r = fight.padRadius;
		Vector3 at = pad.screenPos;
		// The swipe runs from one pad radius before the centre to one radius past it, along the
		// pad's direction; for UP, radius 40 and centre (100,200), it goes from (100,160) to
		// (100,240).
		float dx = pad.direction == Direction.RIGHT ? r : pad.direction == Direction.LEFT ? -r : 0f;
		float dy = pad.direction == Direction.UP ? r : pad.direction == Direction.DOWN ? -r : 0f;
		Input.Swipe(at.x - dx, at.y - dy, at.x + dx, at.y + dy);
		PlayerLoop.RunFrames(3);

		Assert.False(pad.IsLive());
		Assert.Equal(1, fight.combatResult.GetSlicePadClearCount());
	}

	[Fact]
	public void ADamageSkillNeedsItsPointsAndThenHitsForItsComputedAmount()
	{
		IngameManager fight = StartStage("caster");
		Until(() => fight.stageStatus == StageStatus.PHASE, "the fight");
		SkillButtonScript button = fight.skillButtons[0].GetComponent<SkillButtonScript>();
		long hp = EnemyHp(fight);

		// With no skill points yet, the click must leave the enemy's HP unchanged after 30 frames.
		button.Clicked();
		PlayerLoop.RunFrames(30);
		Assert.Equal(hp, EnemyHp(fight));

		fight.AddSkillCount(5);
		// The expected damage is attack × 200 / 100, rounded, and HP cannot drop below 0; for
		// example, attack 37 deals 74, so HP 50 ends at 0.
		long expected = Math.Max(0, hp - Mathf.RoundToInt(fight.GetPlayerCombatStat().GetAttackPower() * 200 / 100f));
		button.Clicked();
		Until(() => EnemyHp(fight) < hp, "the skill's hit");
		Assert.Equal(expected, EnemyHp(fight));
		// The cast must spend all the points that were added.
		Assert.Equal(0, fight.GetSkillPoint());
	}

	[Fact]
	public void APassiveBoostIsUndoneByRemovePassive()
	{
		IngameManager fight = StartStage("booster");
		int attack = fight.GetPlayerCombatStat().GetAttackPower();
		var boost = new AttackBoost();
		// buffEffectStat 0.5 should raise attack by half, rounded; for example, attack 40 becomes
		// 60.
		boost.Init(fight, new CombatSkill { skillNum = 17, buffEffectStat = 0.5 }, 0);
		Assert.Equal(Mathf.RoundToInt(attack * 1.5f), fight.GetPlayerCombatStat().GetAttackPower());

		// RemovePassive must restore the exact starting value.
		boost.RemovePassive();
		Assert.Equal(attack, fight.GetPlayerCombatStat().GetAttackPower());
	}
}
