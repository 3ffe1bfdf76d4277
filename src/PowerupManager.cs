/*
 * Keeps three powerup count labels in step with the counts held by GameController.controller.
 * addPowerup and usePowerup pass each change to the controller and then redraw all three labels. A
 * label is hidden unless the player already has a count entry for that powerup or the current
 * level's allow list names it, and a null count shows as 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerupManager : MonoBehaviour {

	public Text ballCanvasPowerup1CountText;
	public Text ballCanvasPowerup2CountText;
	public Text ballCanvasPowerup3CountText;

	public void setup() {
		this.updatePowerupCounts ();
	}

	public void updatePowerupCounts() {
		this.updatePowerupCount (BallColour.PowerupTwin, this.ballCanvasPowerup1CountText);
		this.updatePowerupCount (BallColour.PowerupBomb, this.ballCanvasPowerup2CountText);
		this.updatePowerupCount (BallColour.PowerupRainbow, this.ballCanvasPowerup3CountText);
	}

	private void updatePowerupCount(BallColour ballColour, Text ballCanvasPowerupCountText) {
		bool allowPowerup = PowerupManager.allowPowerup (ballColour);
		ballCanvasPowerupCountText.gameObject.SetActive (allowPowerup);
		if (allowPowerup) {
			SecureInt powerupCount = GameController.controller.getPowerupCount (ballColour);
			if (powerupCount == null) {
				ballCanvasPowerupCountText.text = "0";
			} else {
				ballCanvasPowerupCountText.text = powerupCount.ToString ();
			}
		}
	}

	public void addPowerup(BallColour ballColour, SecureInt count) {
		GameController.controller.addPowerup (ballColour, count);
		this.updatePowerupCounts ();
	}

	public void usePowerup(BallColour ballColour) {
		GameController.controller.usePowerup (ballColour);
		this.updatePowerupCounts ();
	}

	public static bool hasPowerup(BallColour ballColour) {
		SecureInt powerupCount = GameController.controller.getPowerupCount (ballColour);
		// A null count means no entry exists yet, so it is treated as having none.
		return powerupCount != null && powerupCount.getValue () > 0;
	}

	public static bool allowPowerup(BallColour ballColour) {
		Level level = GameController.controller.getLevel();
		return GameController.controller.getPowerupCount (ballColour) != null || level.powerupAllowList.Contains (ballColour);
	}

	public void checkIfLevelGiveFreePowerup() {
		Level level = GameController.controller.getLevel ();
		// Grants three of the level's powerup ball only when no count entry exists for it, so an
		// existing entry, even one at zero, is never topped up; demo mode grants nothing.
		if (level.powerupBall != null && !GameController.controller.demoMode && GameController.controller.getPowerupCount (level.powerupBall) == null) {
			this.addPowerup (level.powerupBall, new SecureInt (3));
		}
	}
}
