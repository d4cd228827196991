/*
 * Runs a new character's first-run tutorial. The constructor resets the fixture's tutorial status
 * to NONE, so character creation leads into the tutorial battle. Play stands in for the player:
 * each call touches the first pad ready for a touch, presses the skill buttons at two set steps,
 * advances the tutorial and lets a few frames pass. A second test starts from the DECK status and
 * follows the home screen's tutorial into the theme step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrilin.Ingame;
using Zenrilin.Model;

/// <summary>The first-run tutorial of a new character.</summary>
public class TutorialTests : GameTest
{
	public TutorialTests(ServerFixture fixture) : base(fixture, "pupil")
	{
		server.world.data.player.tutorialStatus = TutorialStatus.NONE;
	}

	/// <summary>One move of a player going through the tutorial battle.</summary>
	static void Play(IngameManager fight, CombatTutorial battle)
	{
		// Only these four step lists hold pads the player must touch.
		List<TutorialPad> pads = battle.step2Pads.Concat(battle.step4Pads).Concat(battle.step5Pads).Concat(battle.step6Pads).ToList();
		// Only a live pad waiting for its touch is acted on; if none is, the move only advances
		// the tutorial.
		TutorialPad pad = pads.FirstOrDefault(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY);
		if (pad != null)
		{
			const float r = 60f;
			// A slice is a 120-pixel swipe centred on the pad along its direction, e.g. a RIGHT
			// pad at (100, 200) is swiped from (40, 200) to (160, 200).
			float dx = pad.direction == Direction.RIGHT ? r : pad.direction == Direction.LEFT ? -r : 0f;
			float dy = pad.direction == Direction.UP ? r : pad.direction == Direction.DOWN ? -r : 0f;
			if (pad.padType == PadType.SLICE)
				Input.Swipe(pad.screenPos.x - dx, pad.screenPos.y - dy, pad.screenPos.x + dx, pad.screenPos.y + dy);
			else
				Input.Tap(pad.screenPos.x, pad.screenPos.y);
		}
		// Steps 24 and 28 expect every skill button to be clicked.
		if (battle.playStep == 24 || battle.playStep == 28)
			fight.skillButtons.ForEach(b => b.GetComponent<SkillButtonScript>().Clicked());
		battle.Next();
		// Three frames let the move take effect before the next one.
		PlayerLoop.RunFrames(3);
	}

	[Fact]
	public void TheTutorialBattleGoesThroughItsStepsAndSendsTheStatus()
	{
		CreateCharacter("pupil", "Pupil");
		Until(() => Active<CombatTutorial>() != null, "the tutorial battle");
		IngameManager fight = Active<IngameManager>();
		CombatTutorial battle = Active<CombatTutorial>();

		var seen = new HashSet<int>();
		// The loop is capped at 800 moves and stops once the battle scene is left.
		for (int i = 0; i < 800 && Application.loadedLevelName == "ingame"; i++)
		{
			seen.Add(battle.playStep);
			Play(fight, battle);
		}

		// The failure message records the steps seen and one pad's state to show where the battle
		// stalled.
		Assert.True("cutScene0" == Application.loadedLevelName, "steps " + string.Join(",", seen) + " at " + battle.playStep + " pad " + battle.step2Pads[1].IsLive() + " " + battle.step2Pads[1].status + " " + battle.step2Pads[1].padType + " " + battle.step2Pads[1].direction + " " + battle.step2Pads[1].screenPos + " touch " + fight.padTouchPossible + " " + fight.stageStatus + "\n" + "radius " + fight.padRadius + " " + string.Join("\n", PlayerLoop.exceptions.Take(3)));
		// Step 30 is expected to be the highest step reached.
		Assert.Equal(30, seen.Max());
		Assert.Equal(TutorialStatus.GATCHAR, server.world.PlayerOf("pupil").tutorialStatus);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void AHomeScreenWithTheDeckStatusStartsTheDeckTutorial()
	{
		// The DECK status is set before the character is created, so the home screen resumes at
		// the deck tutorial.
		server.world.data.player.tutorialStatus = TutorialStatus.DECK;
		CreateCharacter("learner", "Learner");
		Until(() => Active<Tutorial_01_Main>() != null, "the home screen's tutorial");
		Tutorial_01_Main home = Active<Tutorial_01_Main>();
		Until(() => home.combatButton.activeSelf, "the deck step");

		Do("call Tutorial_01_Main.OnClickCombat");
		Until(() => Active<Tutorial_04_Theme>() != null, "the theme step");
		Assert.IsType<ThemeListPanel>(SceneManager.Instance.GetCurrentPanel());
	}
}
