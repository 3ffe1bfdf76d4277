/*
 * Scores each chain of connected balls, keeps the level totals and decides when the level ends.
 * Score gives each ball a score that grows with its place in the chain, sums them, applies a combo
 * multiplier when chains follow quickly, shows floating text and adds to LevelTotal. A coroutine
 * started in Awake polls until no balls are in play, then awards stars from the tier counters
 * Score bumps and reports the totals to the menu, or in demo mode rebuilds the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour {

	public Text LevelScoreText;
	public GameObject menu;

	private BallsManager ballsManager;
	private TextDisplayManager textDisplayManager;
	private MenuManager menuManager;
	private ShooterManager shootManager;

	private SecureInt LevelTotal = new SecureInt();
	private SecureInt longestChain = new SecureInt();
	private SecureInt firstTierChainCount = new SecureInt(0);
	private SecureInt secondTierChainCount = new SecureInt(0);
	private SecureInt scoreComboMultiplier = new SecureInt();
	private float lastScoreTime;
	private int scoreSwiftCount;
	public bool displayIndividualBallScore = true;

	private static int ballScoreFontSize = 24;
	private static int totalScoreFontSize = 45;

	/// <summary>
	/// Summed in Score to give each ball a base of 100 points.
	/// </summary>
	private static int FirstHundred = 64;
	private static int SecondHundred = 36;

	void Awake () {
		this.ballsManager = this.GetComponentInParent<BallsManager>();
		this.textDisplayManager = this.GetComponentInParent<TextDisplayManager> ();
		this.menuManager = this.menu.GetComponent<MenuManager> ();
		this.shootManager = this.GetComponentInChildren<ShooterManager> ();

		// Back-dating by three seconds keeps the first chain from counting as a combo.
		this.lastScoreTime = Time.time - 3.0f;

		StartCoroutine (this.checkNoMoreBallsInPlayCoroutine ());
	}

	public void Score(List<ConnectedBall> connectedBalls) {
		SecureInt thisScore = new SecureInt();
		var totalCountTemp = 0;
		long multiple = 1;

		bool forThreshold = false;
		bool forThreshold2 = false;

        // Empty chains and demo mode score nothing and leave combo timing untouched.
        if (connectedBalls.Count > 0 && !GameController.controller.demoMode) {
		
			for (var i = 0; i < connectedBalls.Count; i++) {
				SecureInt ballScore = new SecureInt (FirstHundred + SecondHundred);
				totalCountTemp++;

				// Multiplier by position n: 1 to 3 keep 100, 4 and 5 use n-2, 6 to 9 use (n-3)*2,
				// 10 to 19 use (n-6)*4; a 7-ball chain scores 100+100+100+200+300+600+800 = 2200.
				if (totalCountTemp <= 3) {
					// do nothing
				} else if (totalCountTemp >= 29) {
					// Grows the previous multiplier by a third, rounded up; 430 at ball 28 becomes
					// 430+144 = 574 at ball 29.
					multiple = (long)(multiple + Math.Ceiling ((double)multiple / 3));
					ballScore.multiple (multiple);
					forThreshold2 = true;
				} else if (totalCountTemp >= 20) {
					// Adds ceil(2^(n-18)/3) to the linear term, so ball 20 gets 56+2 = 58; the
					// result is kept for the 29th-ball step.
					multiple = ((totalCountTemp - 6) * 4) + (long)Math.Ceiling (Math.Pow(2, totalCountTemp - 18) / 3);
					ballScore.multiple (multiple);
					forThreshold2 = true;
				} else if (totalCountTemp >= 10) {
					ballScore.multiple ((totalCountTemp - 6) * 4);
					forThreshold2 = true;
				} else if (totalCountTemp > 5) {
					ballScore.multiple ((totalCountTemp - 3) * 2);
					forThreshold = true;
				} else if (totalCountTemp > 3) {
					ballScore.multiple (totalCountTemp - 2);
				}
				
				thisScore.add (ballScore);

				if (this.displayIndividualBallScore) {
					displayBallScore (connectedBalls [i], ballScore);
				}
			}

			// Each counter moves at most once per chain: 6 to 9 balls bump the first tier only,
			// while 10 or more bump both, since balls 6 to 9 also set forThreshold.
			if (forThreshold) {
				firstTierChainCount.add (1);
			}

			if (forThreshold2) {
				secondTierChainCount.add (1);
			}

			// The window shrinks as the streak grows (3 s up to 5 chains, 2 s for 6 to 10, 1 s
			// beyond), and inside it the multiplier doubles, so a third quick chain gets 2^2 = 4.
			if (((this.scoreSwiftCount <= 5 && (Time.time - this.lastScoreTime < 3))
				|| (this.scoreSwiftCount >= 6 && this.scoreSwiftCount <= 10 && (Time.time - this.lastScoreTime) < 2)
				|| (this.scoreSwiftCount > 10 && (Time.time - this.lastScoreTime) < 1))) {// in combo
				this.scoreSwiftCount++;
				this.scoreComboMultiplier = new SecureInt ((long)Math.Pow (2, this.scoreSwiftCount - 1));
			} else {
				this.scoreSwiftCount = 1;
				this.scoreComboMultiplier = new SecureInt (1);
			}
			this.lastScoreTime = Time.time;

			if (this.scoreSwiftCount > 1) {
				thisScore.multiple (this.scoreComboMultiplier.getValue());
			}

			displayTotalScore(connectedBalls[0], thisScore);

			this.LevelTotal.add(thisScore);
			this.LevelScoreText.text = this.LevelTotal.ToString();

			if (totalCountTemp > this.longestChain.getIntValue()) {
                this.longestChain = new SecureInt(totalCountTemp);
            }
        }
	}

	private IEnumerator checkNoMoreBallsInPlayCoroutine() {
		yield return new WaitForSeconds (3.0f);// avoid during start up

		bool done = false;
		while (!done) {
			if (this.ballsManager.isNoMoreBallsInPlay() && GameController.controller.isPlaying()) {
			
				int totalPlayTimeInMinute = GameController.controller.calculatePlayDuration();

				int stars = 1;
				// Stars need at least as many chains of a tier as whole minutes played; a duration
				// of 0 therefore always gives 3 stars.
				if (this.secondTierChainCount.getIntValue() >= totalPlayTimeInMinute) {
					stars = 3;
				} else if (this.firstTierChainCount.getIntValue() >= totalPlayTimeInMinute) {
					stars = 2;
				}

				// The loop never ends in demo mode, so each emptied board leads to a fresh level.
				if (GameController.controller.demoMode) {
					yield return new WaitForSeconds (3.0f);
					this.gameObject.GetComponent<LevelManager> ().createLevel ();
				} else {
					menuManager.completedLevel (this.LevelTotal, stars, this.firstTierChainCount, 
						this.secondTierChainCount, this.longestChain, this.shootManager.getMeanResponseTime(), totalPlayTimeInMinute);

					done = true;
				}
			} else {
				yield return new WaitForSeconds (0.5f);
			}
		}
	}

	private void displayTotalScore(ConnectedBall connectedBall, SecureInt score) {
		Color ballColour = BallParticleUtil.calculateColour (true, connectedBall.colour);
		// A combo shifts the total 0.6 toward negative z and adds a line naming the multiplier.
		if (this.scoreSwiftCount > 1) {
			Vector3 lastComboMsgPos = connectedBall.Position;
			Vector3 pos = new Vector3 (lastComboMsgPos.x, lastComboMsgPos.y, lastComboMsgPos.z - 0.6f);

			this.textDisplayManager.displayText (pos, score.ToString() + System.Environment.NewLine + "Combo x" + this.scoreComboMultiplier.ToString(), 
				totalScoreFontSize, ballColour, 0.5f, 0.8f, 1.3f, 0.5f, true, true, false, false);
		} else {
			this.textDisplayManager.displayText (connectedBall.Position, score.ToString(), totalScoreFontSize, 
				ballColour, 0.5f, 0.8f, 1.3f, 0.5f, true, true, false, false);
		}

		string nonBasicMessage = null;
		int fontSizeForOtherMsgRange = totalScoreFontSize;
		float fontSizeRangeForOtherMsgRange = 0.8f;
		// Thresholds are checked from the largest down so the first match wins; 150000 shows
		// "Excellent" at size 49, and 4999 or less shows no message.
		if (score.getValue() > 9999999999999L) {
			nonBasicMessage = "Impossible!!!";
			fontSizeForOtherMsgRange = fontSizeForOtherMsgRange + 16;
			fontSizeRangeForOtherMsgRange = fontSizeRangeForOtherMsgRange + 1;
		} else if (score.getValue() > 9999999999L) {
			nonBasicMessage = "Outrageous!!";
			fontSizeForOtherMsgRange = fontSizeForOtherMsgRange + 12;
			fontSizeRangeForOtherMsgRange = fontSizeRangeForOtherMsgRange + 0.8f;
		} else if (score.getValue() > 9999999L) {
			nonBasicMessage = "Awesome!";
			fontSizeForOtherMsgRange = fontSizeForOtherMsgRange + 8;
			fontSizeRangeForOtherMsgRange = fontSizeRangeForOtherMsgRange + 0.6f;
		} else if (score.getValue() > 99999L) {
			nonBasicMessage = "Excellent";
			fontSizeForOtherMsgRange = fontSizeForOtherMsgRange + 4;
			fontSizeRangeForOtherMsgRange = fontSizeRangeForOtherMsgRange + 0.4f;
		} else if (score.getValue() > 9999L) {
			nonBasicMessage = "Great";
			fontSizeForOtherMsgRange = fontSizeForOtherMsgRange + 2;
			fontSizeRangeForOtherMsgRange = fontSizeRangeForOtherMsgRange + 0.2f;
		} else if (score.getValue() > 4999L) { // normal
			nonBasicMessage = "Good";
		}

		if (nonBasicMessage != null) {
			var msgPos = connectedBall.Position;
			// The message goes further toward negative z when a combo line sits above it.
			if (this.scoreSwiftCount > 1) {
				msgPos = new Vector3 (msgPos.x, msgPos.y, msgPos.z - 1.2f);
			} else {
				msgPos = new Vector3 (msgPos.x, msgPos.y, msgPos.z - 0.6f);
			}

			this.textDisplayManager.displayText (msgPos, nonBasicMessage, fontSizeForOtherMsgRange, ballColour, 1.0f, fontSizeRangeForOtherMsgRange, 1.2f, 0.2f, true, false, true, false);
		}
	}

	private void displayBallScore(ConnectedBall connectedBall, SecureInt score) {
		Color ballColour = BallParticleUtil.calculateColour (false, connectedBall.colour);

		float initialYDiff = 0;
		// Deeper balls start their text higher; depth 7 gives 7/35 = 0.2, while depth 0 or 1
		// starts at 0.
		if (connectedBall.Depth > 1) {
			initialYDiff = (float)connectedBall.Depth / 35;
		}

		int fontSize = ballScoreFontSize;
		float fontSizeRange = 1.2f;
		float moveUpRange = 1.0f;
		// Bigger ball scores get larger text that grows and rises further; 99999 or less keeps
		// size 24.
		if (score.getValue() > 9999999999999L) {
			fontSize = ballScoreFontSize + 8;
			fontSizeRange = fontSizeRange + 1;
			moveUpRange = moveUpRange + 1;
		} else if (score.getValue() > 9999999999L) {
			fontSize = ballScoreFontSize + 6;
			fontSizeRange = fontSizeRange + 0.8f;
			moveUpRange = moveUpRange + 0.7f;
		} else if (score.getValue() > 9999999L) {
			fontSize = ballScoreFontSize + 4;
			fontSizeRange = fontSizeRange + 0.6f;
			moveUpRange = moveUpRange + 0.6f;
		} else if (score.getValue() > 99999L) {
			fontSize = ballScoreFontSize + 2;
			fontSizeRange = fontSizeRange + 0.5f;
			moveUpRange = moveUpRange + 0.5f;
		}

		this.textDisplayManager.displayText (connectedBall.Position, score.ToString(), fontSize, ballColour, initialYDiff, 
			fontSizeRange, moveUpRange, 3.0f, true, false, false, false);
	}
}
