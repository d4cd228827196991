/*
 * Runs a scripted combat tutorial as a counter, playStep, that climbs from 1 to 30 and is split
 * across Step1 to Step7, each of which switches on the steps it owns. Every case does its one-time
 * setup guarded by a flag in initiatedPlaySteps, then on each later call may poll tutorial pads
 * and compare clearPadCount, which AddPadClearCount raises, with the round's target. Advancing
 * always goes through Next, which needs nextStep set and nextDelay run out, and at section
 * boundaries hides the previous step root and reports the new tutorial stage to IngameManager. HP
 * bars show local tutorial values; when a pad round fails, the damage gathered in stepTotalDamage
 * is added back before the round is regenerated.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using System.Collections.Generic;

using System;

namespace Zenrilin.Ingame
{
	public class CombatTutorial : MonoBehaviour
	{

		/// <summary>
		/// Current tutorial position, 1 to 30. Next raises it by one, and each StepN method acts
		/// only on the values in its own range, e.g. Step2 handles 5 to 9.
		/// </summary>
		public int playStep = 1;
		public IngameManager ingameManager;

		/// <summary>
		/// One flag per playStep, indexed playStep - 1, so a case's setup runs once even though its
		/// method is called again. Init sizes it to 30 and must run before any StepN call.
		/// </summary>
		private List<bool> initiatedPlaySteps;

		/// <summary>
		/// Switched to DEFENCE at step 14 and back to OFFENCE at step 27.
		/// </summary>
		public Phase tutorialPhase;

		public List<GameObject> steps = new List<GameObject>();

		public UILabel introText;
		public List<UILabel> talkLabel = new List<UILabel>();
		public GameObject textBoxBottom;
		public GameObject textBoxMid;
		/// <summary>
		/// Permission for Next to advance. Next clears it on every call that gets past the delay
		/// check below step 30, so each case must set it again.
		/// </summary>
		private bool nextStep = false;

		public GameObject character;
		public GameObject characterTalkBox;
		public UILabel noTouchTalkLabel;

		public GameObject king;
		public UISprite finger1_1;
		public GameObject kingTalkBox;

		/// <summary>
		/// Seconds of cut scene left at step 14, counted down by frame time on each Step4 call and
		/// never reset.
		/// </summary>
		private float defenceCutSceneTime = 1.0f;
		/// <summary>
		/// Pads cleared in the current round, raised by AddPadClearCount and compared with the
		/// round's target (1, 3, 6, 10 or 12); reset to 0 when a round is passed.
		/// </summary>
		private int clearPadCount = 0;

		public List<TutorialPad> step2Pads = new List<TutorialPad>();
		public List<TutorialPad> step4Pads = new List<TutorialPad>();
		public List<TutorialPad> step5Pads = new List<TutorialPad>();
		public List<TutorialPad> step6Pads = new List<TutorialPad>();

		public List<GameObject> step2Fingers = new List<GameObject>();
		public List<GameObject> step3Highlights = new List<GameObject>();
		/// <summary>
		/// Finger hints indexed 0 to 2, used at steps 19, 24 and 28; DeactiveObjects hides all of
		/// them.
		/// </summary>
		public List<GameObject> step5_6Fingers = new List<GameObject>();

		public UISprite fadingSprite;

		public bool skillUsed = false;
		/// <summary>
		/// This class only resets this value and adds it back to HP: a failed round returns the
		/// matching bar to where it stood before the try.
		/// </summary>
		public int stepTotalDamage = 0;

		public AudioClip nextSound;


		/// <summary>
		/// Defaults that Init replaces with random values in nearby ranges.
		/// </summary>
		public int TutorialEnemyMaxHp = 3000000;
		public int TutorialEnemyHp = 811392;
		public int TutorialPlayerMaxHp = 30000;
		public int TutorialPlayerHp = 15000;

		public List<GameObject> largeCards = new List<GameObject>();
		public List<MonsterCard> largeCardMonsters = new List<MonsterCard>();

		/// <summary>
		/// Extra random pad waves already started at step 29; three are played before the enemy is
		/// killed.
		/// </summary>
		public int finalPadClearCount = 0;

		/// <summary>
		/// Seconds during which Next refuses to advance, set to 0.8 (1.5 at step 21) after dialog
		/// cases.
		/// </summary>
		private float nextDelay = 0.0f;

		/// <summary>
		/// Counts nextDelay down with frame time; it may end slightly below zero, which Next treats
		/// the same as zero.
		/// </summary>
		void Update(){
			if (nextDelay > 0) {
				nextDelay -= Time.deltaTime;
			}
		}


		/// <summary>
		/// Must run before the first StepN call: it resets the clear count, rolls tutorial HP
		/// values, creates the 30 initiation flags, prepares the step 2, 4 and 5 pads and gives the
		/// first three large cards fixed monsters. UnityEngine.Random.Range with ints excludes the
		/// max, so enemy max HP falls in 2800000 to 3199999 and current HP in 780000 to 819999.
		/// </summary>
		public void Init(){
			clearPadCount = 0;

			TutorialEnemyMaxHp = UnityEngine.Random.Range (2800000, 3200000);
			TutorialEnemyHp = UnityEngine.Random.Range (780000, 820000);
			TutorialPlayerMaxHp = UnityEngine.Random.Range (28000, 32000);
			TutorialPlayerHp = UnityEngine.Random.Range (14000, 16000);

			initiatedPlaySteps = new List<bool>();
			for (int i = 0; i < 30; i++) {
				initiatedPlaySteps.Add(false);
			}

			for(int i = 0; i < step2Pads.Count; i++){
				step2Pads [i].Init ();
			}
			for(int i = 0; i < step4Pads.Count; i++){
				step4Pads [i].Init ();
			}
			for(int i = 0; i < step5Pads.Count; i++){
				step5Pads [i].Init ();
			}

			// The three large cards shown at step 22 receive these monsters, so largeCardMonsters
			// needs at least three entries.
			SimpleMonster sm1 = new SimpleMonster();
			sm1.monsterNum = 84;
			sm1.monsterRarity = "R4";
			sm1.level = 50;
			sm1.awaken = true;
			sm1.monsterGrade = MonsterGrade.S;

			SimpleMonster sm2 = new SimpleMonster();
			sm2.monsterNum = 117;
			sm2.monsterRarity = "R5";
			sm2.level = 60;
			sm2.awaken = true;
			sm2.monsterGrade = MonsterGrade.S;

			SimpleMonster sm3 = new SimpleMonster();
			sm3.monsterNum = 48;
			sm3.monsterRarity = "R2";
			sm3.level = 20;
			sm3.awaken = true;
			sm3.monsterGrade = MonsterGrade.S;

			largeCardMonsters [0].SimpleMonster = sm1;
			largeCardMonsters [1].SimpleMonster = sm2;
			largeCardMonsters [2].SimpleMonster = sm3;

			// Bars show the rolled values at once, e.g. 15000 of 30000 fills the player bar to
			// 0.5.
			ShowPlayerHp ();
			ShowEnemyHp ();
			nextStep = true;
		}

		/// <summary>
		/// Covers steps 1 to 4: an intro over the fade panel, dialog from the character and the
		/// king, then a bottom text box. Each case only shows objects and arms Next with a 0.8
		/// second delay; nothing is polled.
		/// </summary>
		public void Step1(){

			steps [0].SetActive (true);

			switch (playStep) {
			case 1:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					ingameManager.fadePanel3D.SetActive (true);
					introText.gameObject.SetActive (true);
					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			case 2:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					ingameManager.fadePanel3D.SetActive (false);
					ingameManager.monsterMoveManager.popMonster = true;
					character.SetActive (true);
					characterTalkBox.SetActive (true);
					talkLabel [0].gameObject.SetActive (true);
					nextStep = true;
					nextDelay = 0.8f;
				}		

				break;
			case 3:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					king.SetActive (true);
					kingTalkBox.SetActive (true);
					talkLabel [1].gameObject.SetActive (true);
					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			case 4:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxBottom.SetActive (true);
					talkLabel [2].gameObject.SetActive (true);
					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			}
		}

		/// <summary>
		/// Covers steps 5 to 9, the offence pads. Each of steps 5 to 8 generates a step-2 pad with
		/// a finger hint, then on each call waits until the pad is no longer live: with the
		/// required clear count it advances through Next, otherwise it retries through
		/// Step2PadsRegenerate.
		/// </summary>
		public void Step2(){
	
			steps [1].SetActive (true);
			bool next = true;
			switch (playStep) {
			case 5:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxBottom.SetActive (true);
					talkLabel [3].gameObject.SetActive (true);

					// Grants 100 skill count and shows the top and bottom panels while hiding the
					// player's monster cards.
					ingameManager.AddSkillCount(100);

					ingameManager.bottomPanel.SetActive(true);
					ingameManager.topPanel.SetActive(true);
					foreach (MonsterCard mc in ingameManager.playerMonster)
						mc.gameObject.SetActive(false);

					foreach(GameObject go in step2Fingers){
						go.SetActive(false);
					}

					// The BoxCollider on this object stays off while pads are in play and is
					// turned back on when the round is passed.
					gameObject.GetComponent<BoxCollider> ().enabled = false;

					step2Pads[0].Generation (Phase.OFFENCE, 0, false);
					step2Fingers [0].SetActive (true);

					stepTotalDamage = 0;
				}
				// A live pad means the round is still running; once it is gone, later calls fall
				// into the success or retry branch.
				if (step2Pads[0].IsLive ()) {
					next = false;
				} else {
					if (next && clearPadCount == 1) {
						step2Fingers [0].SetActive (false);
						clearPadCount = 0;
						nextStep = true;
						Next ();

						gameObject.GetComponent<BoxCollider> ().enabled = true;
					} else {

						// Step 5 retry: the damage from the failed try is added back to enemy HP
						// before the pad is regenerated, and clearPadCount is left as it is.
						TutorialEnemyHp += stepTotalDamage;
						ShowEnemyHp ();
						stepTotalDamage = 0;

						StartCoroutine ("Step2PadsRegenerate", 0);
					} 	
				}
				break;
			case 6:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxBottom.SetActive (true);
					talkLabel [4].gameObject.SetActive (true);

					step2Pads[1].Generation (Phase.OFFENCE, 1, Direction.DOWN, false);
					step2Fingers [1].SetActive (true);

					gameObject.GetComponent<BoxCollider> ().enabled = false;

					stepTotalDamage = 0;
				}
				if (step2Pads[1].IsLive ()) {
					next = false;
				} else {
					// Unlike step 5, steps 6 and 7 add the round's damage back to enemy HP after a
					// clear, and a miss only regenerates the pad.
					if (next && clearPadCount == 1) {
						step2Fingers [1].SetActive (false);
						clearPadCount = 0;
						nextStep = true;
						Next ();

						gameObject.GetComponent<BoxCollider> ().enabled = true;
						TutorialEnemyHp += stepTotalDamage;
						ShowEnemyHp ();
						stepTotalDamage = 0;
					} else {
						StartCoroutine ("Step2PadsRegenerate", 1);
					} 	
				}
				break;
			case 7:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxBottom.SetActive (true);
					talkLabel [5].gameObject.SetActive (true);

					step2Pads[2].Generation (Phase.OFFENCE, 2, false);
					step2Fingers [2].SetActive (true);

					gameObject.GetComponent<BoxCollider> ().enabled = false;

					stepTotalDamage = 0;
				}
				if (step2Pads[2].IsLive ()) {
					next = false;
				} else {
					if (next && clearPadCount == 1) {
						step2Fingers [2].SetActive (false);
						clearPadCount = 0;
						nextStep = true;
						Next ();

						gameObject.GetComponent<BoxCollider> ().enabled = true;
						TutorialEnemyHp += stepTotalDamage;
						ShowEnemyHp ();
						stepTotalDamage = 0;
					} else {
						StartCoroutine ("Step2PadsRegenerate", 2);
					} 	
				}
				break;
			case 8:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxBottom.SetActive (true);
					talkLabel [18].gameObject.SetActive (true);

					step2Pads[3].Generation (Phase.OFFENCE, 3, false);
					step2Fingers [3].SetActive (true);

					gameObject.GetComponent<BoxCollider> ().enabled = false;

					stepTotalDamage = 0;
				}
				// Step 8 is the only step-2 round that checks every pad in step2Pads and needs
				// three clears; a miss resets the count and regenerates pad 3 with its finger.
				if (step2Pads.FindAll(delegate(TutorialPad m) { bool a = true; return m.IsLive() == a; }).Count > 0) {
					next = false;
				} else {
					if (next && clearPadCount == 3) {
						step2Fingers [3].SetActive (false);
						clearPadCount = 0;
						nextStep = true;
						Next ();

						gameObject.GetComponent<BoxCollider> ().enabled = true;
						TutorialEnemyHp += stepTotalDamage;
						ShowEnemyHp ();
						stepTotalDamage = 0;
					} else {
						clearPadCount = 0;
						StartCoroutine ("Step2PadsRegenerate", 3);
					} 	
				}
				break;
			case 9:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					// Step 9 only clears the dialog and asks Next to move to step 10, where Next
					// closes section 2.
					nextStep = true;
					Next ();
				}
				break;
			}
		}

		/// <summary>
		/// Covers steps 10 to 12: mid-box dialog with step-3 highlights. DeactiveObjects does not
		/// touch the highlights, so step 12 turns them all off itself.
		/// </summary>
		public void Step3(){
			steps [2].SetActive (true);
			switch (playStep) {
			case 10:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxMid.SetActive (true);
					talkLabel [7].gameObject.SetActive (true);

					step3Highlights [0].SetActive (true);
					step3Highlights [1].SetActive (true);
					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			case 11:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxMid.SetActive (true);
					talkLabel [8].gameObject.SetActive (true);

					step3Highlights [2].SetActive (true);
					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			case 12:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxMid.SetActive (true);
					talkLabel [9].gameObject.SetActive (true);

					foreach (GameObject go in step3Highlights) {
						go.SetActive (false);
					}
					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			}
		}

		/// <summary>
		/// Covers steps 13 to 15: a six-pad offence round, a timed defence cut scene and a dialog
		/// step.
		/// </summary>
		public void Step4(){
			steps [3].SetActive (true);

			switch (playStep) {
			case 13:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxMid.SetActive (true);
					talkLabel [10].gameObject.SetActive (true);

					gameObject.GetComponent<BoxCollider> ().enabled = false;

					stepTotalDamage = 0;

					// StartCoroutine runs Step4PadsGenerate up to its first yield at once, so pad
					// 0 is already live when the check below runs on this same call and the round
					// is not judged empty.
					StartCoroutine("Step4PadsGenerate");
				}
				bool next = true;
				for (int i = 0; i < step4Pads.Count; i++) {
					if (step4Pads [i].IsLive ()) {
						next = false;
						break;
					}
				}
				// Example: with six pads all cleared the count is 6 and the tutorial moves on; if
				// two expired uncleared the count is 4, enemy HP is restored, the no-touch message
				// shows and all pads are generated again. A count above 6 matches neither branch.
				if (next && clearPadCount == 6) {
					clearPadCount = 0;
					nextStep = true;
					Next();
					gameObject.GetComponent<BoxCollider>().enabled = true;
				} else if (next && clearPadCount < 6) {
					clearPadCount = 0;
					DeactiveObjects ();
					TutorialEnemyHp += stepTotalDamage;
					ShowEnemyHp ();
					stepTotalDamage = 0;
					textBoxBottom.SetActive (true);
					noTouchTalkLabel.gameObject.SetActive (true);

					StartCoroutine("Step4PadsGenerate");
				}

				break;
			case 14:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					ingameManager.defenceCutScenePanel.SetActive (true);
					if (ingameManager.ingamePanel.stageParam.configSFX) {
						AudioSource.PlayClipAtPoint (ingameManager.defenceCutSound, gameObject.transform.position);
					}
					ingameManager.fadePanel3D.SetActive (true);

					gameObject.GetComponent<BoxCollider> ().enabled = false;

					// Entering defence: the phase, the monster's attack animation and Rage(true)
					// are set along with the cut-scene panel and, when SFX is on, its sound.
					tutorialPhase = Phase.DEFENCE;
					ingameManager.monster2D.GetComponent<tk2dSpriteAnimator> ().Play ("attackMove");
					ingameManager.monsterMoveManager.Rage (true);


				} 
				// Frame-time countdown: at 60 calls a second the 1.0 second default runs out after
				// about 60 calls, then the panel is hidden and Next is asked to advance.
				if (defenceCutSceneTime > 0) {
					defenceCutSceneTime -= Time.deltaTime;
				} else {
					ingameManager.defenceCutScenePanel.SetActive (false);
					nextStep = true;
					Next ();
					gameObject.GetComponent<BoxCollider> ().enabled = true;
				}			
				break;
			case 15:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					character.SetActive (true);
					characterTalkBox.SetActive (true);
					talkLabel [11].gameObject.SetActive (true);
					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			}

		}

		/// <summary>
		/// Covers steps 16 to 19: three dialog steps and a defence round on step5Pads that needs
		/// six clears; a failed round adds the damage back to player HP, not enemy HP.
		/// </summary>
		public void Step5(){
			steps [4].SetActive (true);

			switch (playStep) {
			case 16:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxMid.SetActive (true);
					talkLabel [12].gameObject.SetActive (true);

					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			case 17:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxMid.SetActive (true);
					talkLabel [13].gameObject.SetActive (true);

					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			case 18:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					character.SetActive (true);
					characterTalkBox.SetActive (true);
					talkLabel [14].gameObject.SetActive (true);

					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			case 19:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxMid.SetActive (true);
					talkLabel [15].gameObject.SetActive (true);
					step5_6Fingers [0].SetActive (false);

					// Pad 0 is resumed rather than regenerated; Step5PadsGenerate skips any pad
					// that is live, so a live pad 0 is left as it is.
					step5Pads [0].Resume ();
					stepTotalDamage = 0;

					StartCoroutine ("Step5PadsGenerate");

					gameObject.GetComponent<BoxCollider> ().enabled = false;
				}
				bool next = true;
				for (int i = 0; i < step5Pads.Count; i++) {
					if (step5Pads [i].IsLive ()) {
						next = false;
						break;
					}
				}
				if (next && clearPadCount == 6) {
					clearPadCount = 0;
					nextStep = true;
					Next();
					gameObject.GetComponent<BoxCollider>().enabled = true;
				} else if (next && clearPadCount < 6) {
					clearPadCount = 0;
					DeactiveObjects ();
					TutorialPlayerHp += stepTotalDamage;
					ShowPlayerHp ();
					stepTotalDamage = 0;
					textBoxBottom.SetActive (true);
					noTouchTalkLabel.gameObject.SetActive (true);

					StartCoroutine("Step5PadsGenerate");
				}
				break;
			}
		}

		/// <summary>
		/// Covers steps 20 to 29: defence rounds on step6Pads, the large-card showcase, two guided
		/// skill uses, an offence round and a final run of random waves that ends the enemy. Pad
		/// sets come from Step6PadsGenerate, chosen by its argument.
		/// </summary>
		public void Step6(){
			steps [5].SetActive (true);

			switch (playStep) {
			case 20:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					stepTotalDamage = 0;
					StartCoroutine ("Step6PadsGenerate", 0);

					gameObject.GetComponent<BoxCollider> ().enabled = false;
				}
				bool next = true;

				// Round on pads 0 to 5: six clears advance, while fewer once all are gone restores
				// player HP and restarts set 0.
				if (step6Pads.FindAll(delegate(TutorialPad r) {bool a = true; return r.IsLive() == a;}).Count > 0) {
					next = false;
				} else {
					if (next && clearPadCount == 6) {
						clearPadCount = 0;
						nextStep = true;
						Next ();
						gameObject.GetComponent<BoxCollider> ().enabled = true;
					} else if (next && clearPadCount < 6) {
						clearPadCount = 0;
						DeactiveObjects ();
						TutorialPlayerHp += stepTotalDamage;
						ShowPlayerHp ();
						stepTotalDamage = 0;
						textBoxBottom.SetActive (true);
						noTouchTalkLabel.gameObject.SetActive (true);

						StartCoroutine ("Step6PadsGenerate", 0);
					} 
				}

				break;
			case 21:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();

					// Pads 6 to 17 are generated with the last argument true while the character
					// speaks; a 1.5 second delay holds Next.
					StartCoroutine("Step6PadsGenerate", 1);

					character.SetActive (true);
					characterTalkBox.SetActive (true);
					talkLabel [19].gameObject.SetActive (true);

					gameObject.GetComponent<BoxCollider> ().enabled = true;

					nextStep = true;
					nextDelay = 1.5f;
				}
				break;
			case 22:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					if (ingameManager.ingamePanel.stageParam.configSFX) {
						AudioSource.PlayClipAtPoint ((AudioClip)Resources.Load ("Sound/Gacha/se_scene_changeB"), gameObject.transform.position);
					}
					// Step 22 sets no nextStep itself; CardPopEnd does that and calls Next 1.5
					// seconds later.
					foreach (GameObject go in largeCards)
						go.SetActive (true);
				}
				break;
			case 23:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					character.SetActive (true);
					characterTalkBox.SetActive (true);
					talkLabel [20].gameObject.SetActive (true);

					// Prepares the tutorial skill before step 24 asks for its use.
					ingameManager.SetTutorialSkill();
					gameObject.GetComponent<BoxCollider> ().enabled = true;

					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			case 24:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxMid.SetActive (true);
					talkLabel [21].gameObject.SetActive (true);
					step5_6Fingers [1].SetActive (true);
					ingameManager.skillButtons [0].GetComponent<SkillButtonScript> ().TutorialButtonOn ();
					gameObject.GetComponent<BoxCollider> ().enabled = false;
				}
				// This class never sets skillUsed to true; once it is true, each call asks Next to
				// advance, which succeeds once no delay is pending.
				if (skillUsed) {
					nextStep = true;
					Next ();
				}
				break;
			case 25:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					textBoxBottom.SetActive (true);
					talkLabel [23].gameObject.SetActive (true);
					foreach (TutorialPad tp in step6Pads) {
						tp.Resume ();
					}

					stepTotalDamage = 0;

					gameObject.GetComponent<BoxCollider> ().enabled = false;
				}
				bool next1 = true;
				for (int i = 0; i < step6Pads.Count; i++) {
					if (step6Pads [i].IsLive ()) {
						next1 = false;
						break;
					}
				}
				// The target of 12 matches set 2, pads 6 to 17, which a miss regenerates.
				if (next1 && clearPadCount == 12) {
					clearPadCount = 0;
					nextStep = true;
					Next();
					gameObject.GetComponent<BoxCollider>().enabled = true;
				} else if (next1 && clearPadCount < 12) {
					clearPadCount = 0;
					DeactiveObjects ();
					TutorialPlayerHp += stepTotalDamage;
					ShowPlayerHp ();
					stepTotalDamage = 0;
					textBoxBottom.SetActive (true);
					noTouchTalkLabel.gameObject.SetActive (true);

					StartCoroutine("Step6PadsGenerate", 2);
				}
				break;
			case 26:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					ingameManager.combatSkills[0].DeActivate();
					textBoxBottom.SetActive (true);
					talkLabel [24].gameObject.SetActive (true);

					gameObject.GetComponent<BoxCollider> ().enabled = false;
					stepTotalDamage = 0;

					// Set 5 generates the ten pads 0, 2, 3, 5, 7, 10, 12, 14, 15 and 17 with
					// Phase.OFFENCE, which is why ten clears are needed and a miss restores enemy
					// HP.
					StartCoroutine("Step6PadsGenerate", 5);
				}
				bool next2 = true;
				for (int i = 0; i < step6Pads.Count; i++) {
					if (step6Pads [i].IsLive ()) {
						next2 = false;
						break;
					}
				}
				if (next2 && clearPadCount == 10) {
					clearPadCount = 0;
					nextStep = true;
					Next();
					gameObject.GetComponent<BoxCollider>().enabled = true;
				} else if (next2 && clearPadCount < 10) {
					clearPadCount = 0;
					DeactiveObjects ();
					TutorialEnemyHp += stepTotalDamage;
					ShowEnemyHp ();
					stepTotalDamage = 0;
					textBoxBottom.SetActive (true);
					noTouchTalkLabel.gameObject.SetActive (true);

					StartCoroutine("Step6PadsGenerate", 5);
				}
				break;
			case 27:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					tutorialPhase = Phase.OFFENCE;
					ingameManager.monster2D.GetComponent<tk2dSpriteAnimator> ().Play ("move");
					StartCoroutine("Step6PadsGenerate", 3);
					character.SetActive (true);
					characterTalkBox.SetActive (true);
					talkLabel [22].gameObject.SetActive (true);

					gameObject.GetComponent<BoxCollider> ().enabled = true;

					nextStep = true;
					nextDelay = 0.8f;
				}
				break;
			case 28:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
					// Reset so the true left from step 24 does not pass step 28 at once.
					skillUsed = false;
					textBoxMid.SetActive (true);
					talkLabel [17].gameObject.SetActive (true);
					step5_6Fingers [2].SetActive (true);
					ingameManager.skillButtons [1].GetComponent<SkillButtonScript> ().TutorialButtonOn ();

					gameObject.GetComponent<BoxCollider> ().enabled = false;
				}
				if (skillUsed) {
					nextStep = true;
					Next ();
				}
				break;
			case 29:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();
				}

				// Any live pad ends this call early, so a wave must be fully gone before the next
				// decision.
				for (int i = 0; i < step6Pads.Count; i++) {
					if (step6Pads [i].IsLive ()) {
						return;
					}
				}
				// finalPadClearCount values 0, 1 and 2 each start one more set-4 wave; on the
				// fourth empty check the enemy is passed its remaining tutorial HP plus 50 to 999,
				// e.g. 800000 gives 800050 to 800999, and is forcibly killed.
				if (finalPadClearCount < 3) {
					finalPadClearCount++;
					StartCoroutine ("Step6PadsGenerate", 4);
				} else {
					ingameManager.TutorialDamageToEnemy (TutorialEnemyHp + UnityEngine.Random.Range(50, 1000));
					ingameManager.monsterMoveManager.MonsterForcedKill ();
					ingameManager.monsterMoveManager.Shaking ();
					nextStep = true;
					Next ();
				}
				break;

			}
		}

		/// <summary>
		/// Step 30: raises the fade sprite's alpha by half the frame time per call, so from zero it
		/// needs about 1.9 seconds to reach 0.95; from then on each call sets tutorial stage 8 and
		/// starts TutorialEnd.
		/// </summary>
		public void Step7(){
			steps [6].SetActive (true);

			switch (playStep) {
			case 30:
				if (!initiatedPlaySteps [playStep - 1]) {
					initiatedPlaySteps [playStep - 1] = true;
					DeactiveObjects ();

				}
				break;
			}
			fadingSprite.alpha += Time.deltaTime / 2.0f;
			if (fadingSprite.alpha >= 0.95f) {
				ingameManager.SetTutorialStep (8);
				StartCoroutine (ingameManager.TutorialEnd ());
			}
		}

		/// <summary>
		/// Hides every dialog element and the step 5-6 fingers so a case can show only its own;
		/// step-2 fingers, step-3 highlights and pads are left to their cases.
		/// </summary>
		public void DeactiveObjects(){
			foreach(UILabel l in talkLabel){
				l.gameObject.SetActive (false);
			}
			foreach(GameObject go in step5_6Fingers){
				go.SetActive (false);
			}
			character.SetActive (false);
			characterTalkBox.SetActive (false);
	
			king.SetActive (false);
			kingTalkBox.SetActive (false);

			noTouchTalkLabel.gameObject.SetActive (false);

			textBoxMid.SetActive (false);
			textBoxBottom.SetActive (false);
			introText.gameObject.SetActive (false);
		}

		/// <summary>
		/// Advances playStep by one when no delay is pending, playStep is under 30 and nextStep is
		/// set, playing the next sound when SFX is on. Reaching 5, 10, 13, 16, 20 or 30 hides the
		/// previous step root and reports stage 2 to 7.
		/// </summary>
		public void Next(){
			if (nextDelay > 0) {
				return;
			}
			if (playStep < 30) {
				if (nextStep) {
					if (ingameManager.ingamePanel.stageParam.configSFX) {
						AudioSource.PlayClipAtPoint (nextSound, ingameManager.transform.position);
					}
					playStep++;
					switch (playStep) {
					case 5:
						steps [0].SetActive (false);
						ingameManager.SetTutorialStep (2);
						break;
					case 10:
						steps [1].SetActive (false);
						ingameManager.SetTutorialStep (3);

						break;
					case 13:
						steps [2].SetActive (false);
						ingameManager.SetTutorialStep (4);
						break;
					case 16:
						steps [3].SetActive (false);
						ingameManager.SetTutorialStep (5);
						break;
					case 20:
						steps [4].SetActive (false);
						ingameManager.SetTutorialStep (6);
						break;
					case 30:
						steps [5].SetActive (false);
						ingameManager.SetTutorialStep (7);
						break;
					default:
						break;
					}
					
				}
				nextStep = false;
			} 
		}

		/// <summary>
		/// Generates each step-4 pad 0.2 seconds apart, all with the same arguments.
		/// </summary>
		IEnumerator Step4PadsGenerate(){
			for(int i = 0; i < step4Pads.Count; i++){
				step4Pads[i].Generation(Phase.OFFENCE, 0, false);
				yield return new WaitForSeconds(0.2f);
			}
		}

		/// <summary>
		/// Only pads that are not live are generated, and the 0.2 second wait follows only those.
		/// </summary>
		IEnumerator Step5PadsGenerate(){
			for(int i = 0; i < step5Pads.Count; i++){
				if (!step5Pads[i].IsLive()) {
					step5Pads [i].Generation (Phase.DEFENCE, 0, false);
					yield return new WaitForSeconds(0.2f);
				}
			}
		}

		/// <summary>
		/// Rebuilds one step-2 pad with the same arguments as its first generation; with no yield,
		/// the body runs in full when invoked and null is returned.
		/// </summary>
		IEnumerator Step2PadsRegenerate(int num){
			switch (num) {
			case 0:
				step2Pads[0].Generation (Phase.OFFENCE, 0, false);
				break;
			case 1:
				step2Pads[1].Generation (Phase.OFFENCE, 1, Direction.DOWN, false);
				break;
			case 2:
				step2Pads[2].Generation (Phase.OFFENCE, 2, false);
				break;
			case 3:
				step2Pads[3].Generation (Phase.OFFENCE, 3, false);
				step2Fingers [3].SetActive (true);
				break;
			default:
				break;
			}
			return null;
		}

		/// <summary>
		/// Sets: 0 is pads 0 to 5 defence, 1 and 2 are pads 6 to 17 defence, 3 is all 18 offence, 4
		/// is 18 offence spawns on random dead pads, and 5 is a fixed ten offence pads. The middle
		/// argument is a random int 0 to 2; step6Pads needs at least 18 entries.
		/// </summary>
		IEnumerator Step6PadsGenerate (int generationStep){

			switch (generationStep) {
			case 0:
				for (int i = 0; i < 6; i++) {
					step6Pads [i].Generation (Phase.DEFENCE, UnityEngine.Random.Range(0, 3), false);
					yield return new WaitForSeconds (0.2f);
				}
				break;
			case 1:
				for (int i = 6; i < 18; i++) {
					step6Pads [i].Generation (Phase.DEFENCE, UnityEngine.Random.Range(0, 3), true);
					yield return new WaitForSeconds (0.1f);
				}
				break;
			case 2:
				for (int i = 6; i < 18; i++) {
					step6Pads [i].Generation (Phase.DEFENCE, UnityEngine.Random.Range(0, 3), false);
					yield return new WaitForSeconds (0.1f);
				}
				break;
			case 3:
				for (int i = 0; i < 18; i++) {
					step6Pads [i].Generation (Phase.OFFENCE, UnityEngine.Random.Range(0, 3), true);
					yield return new WaitForSeconds (0.1f);
				}
				break;
			case 4:
				for (int i = 0; i < 18; i++) {
					// The dead list is rebuilt each pass, so a pad spawned earlier in the wave is
					// not picked again until it stops being live.
					List <TutorialPad> deadPads = step6Pads.FindAll(delegate(TutorialPad r) {return !r.IsLive();});
					deadPads [UnityEngine.Random.Range (0, deadPads.Count)].Generation (Phase.OFFENCE, UnityEngine.Random.Range (0, 3), false);

					if (UnityEngine.Random.Range (0, 2) > 0) {
						yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.2f));
					}
				}
				break;
			case 5:
				step6Pads [0].Generation (Phase.OFFENCE, UnityEngine.Random.Range(0, 3), false);
				yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.2f));
				step6Pads [2].Generation (Phase.OFFENCE, UnityEngine.Random.Range(0, 3), false);
				yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.2f));
				step6Pads [3].Generation (Phase.OFFENCE, UnityEngine.Random.Range(0, 3), false);
				yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.2f));
				step6Pads [5].Generation (Phase.OFFENCE, UnityEngine.Random.Range(0, 3), false);
				yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.2f));
				step6Pads [7].Generation (Phase.OFFENCE, UnityEngine.Random.Range(0, 3), false);
				yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.2f));
				step6Pads [10].Generation (Phase.OFFENCE, UnityEngine.Random.Range(0, 3), false);
				yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.2f));
				step6Pads [12].Generation (Phase.OFFENCE, UnityEngine.Random.Range(0, 3), false);
				yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.2f));
				step6Pads [14].Generation (Phase.OFFENCE, UnityEngine.Random.Range(0, 3), false);
				yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.2f));
				step6Pads [15].Generation (Phase.OFFENCE, UnityEngine.Random.Range(0, 3), false);
				yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.2f));
				step6Pads [17].Generation (Phase.OFFENCE, UnityEngine.Random.Range(0, 3), false);
				break;
			}
		}

		/// <summary>
		/// Bar value is current over max, e.g. 811392 of 3000000 gives about 0.27; the label shows
		/// both numbers.
		/// </summary>
		public void ShowEnemyHp(){
			ingameManager.enemyHpBar.sliderValue = (float)TutorialEnemyHp / (float)TutorialEnemyMaxHp;
			ingameManager.enemyHpLabel.text = TutorialEnemyHp.ToString () + " / " + TutorialEnemyMaxHp.ToString ();
			ingameManager.enemyHpLabel.gameObject.SetActive (true);
		}

		public void ShowPlayerHp(){
			ingameManager.playerHpBar.sliderValue = (float)TutorialPlayerHp / (float)TutorialPlayerMaxHp;
			ingameManager.playerHpLabel.text = TutorialPlayerHp.ToString () + " / " + TutorialPlayerMaxHp.ToString ();
			ingameManager.playerHpLabel.gameObject.SetActive (true);
		}

		/// <summary>
		/// Counts one cleared pad toward the current round's target checked in the StepN methods.
		/// </summary>
		public void AddPadClearCount(){
			clearPadCount++;
		}

		/// <summary>
		/// Turns the collider back on, sets nextStep and, through NextDelay, calls Next 1.5 seconds
		/// later; step 22 relies on this to move on.
		/// </summary>
		public void CardPopEnd(){
			gameObject.GetComponent<BoxCollider> ().enabled = true;
			nextStep = true;
			StartCoroutine (NextDelay ());
		}

		/// <summary>
		/// If nextDelay is still above zero after the wait, this Next call does nothing.
		/// </summary>
		IEnumerator NextDelay(){
			yield return new WaitForSeconds(1.5f);
			Next ();
		}

	}
}
