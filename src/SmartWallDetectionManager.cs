using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/*
 * #1 Wall will wait for a delay (from time of level startup) before it starts moving
 * #2 Wall will move if there are no ball in range
 * #3 Wall won't move if there are ball(s) in range
 */
public class SmartWallDetectionManager : MonoBehaviour {
	public static float delayActivatedWallSpeed = 0.05f;
	public static float detectionAreaEmptyWallSpeed = 0.3f;
	/// <summary>
	/// Read by BallsManager, which moves the wall at this speed, times the level's multiplier, once
	/// one colour is left.
	/// </summary>
	public static float lastColourWallSpeed = 0.3f;
	public Slider timeSlider;

	SmartWallManager smartWallManager;
	private float levelStartTime;

	private Dictionary<GameObject, float> trackedBalls = new Dictionary<GameObject, float>();

	void Awake() {
		smartWallManager = this.GetComponentInParent<SmartWallManager> ();
	}

	public void setup() {
		// cleanUp and the empty-area mover run in demo too; delay, slider and timer only outside
		// demo.
		StartCoroutine(cleanUp ());
		if (!GameController.controller.demoMode) {
			StartCoroutine (moveWallAfterDelay ());
			StartCoroutine (updateTimeSlider ());
			timeSlider.value = 1;
		}
		StartCoroutine (moveWallWhenSmartWallEmpty ());
		levelStartTime = Time.time;
	}

	private IEnumerator updateTimeSlider() {
		Level level = GameController.controller.getLevel ();
		while (true) {
			// Fraction of delay left: with a delay of 60s, 15s in gives 0.75; it goes below 0
			// after the delay. Without a delay the wall never moves on time, and the slider stays full.
			if (level.bottomWallActivationDelay > 0) {
				timeSlider.value = (level.bottomWallActivationDelay - (Time.time - levelStartTime)) / level.bottomWallActivationDelay;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	// There should only be 1 instance of this coroutine
	private IEnumerator moveWallWhenSmartWallEmpty() {
		// Polls twice a second; the wall moves only while no tracked ball is in the area.
		while(true) {
			if (trackedBalls.Count == 0) {
				smartWallManager.moveWall (detectionAreaEmptyWallSpeed, false);
			} else {
				smartWallManager.stopMoving (false);
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	private IEnumerator moveWallAfterDelay() {
		Level level = GameController.controller.getLevel ();

		// A delay of zero or less never starts the timed wall move.
		if (level.bottomWallActivationDelay > 0) {
			yield return new WaitForSeconds(level.bottomWallActivationDelay);
			smartWallManager.moveWall (delayActivatedWallSpeed * level.bottomWallSpeedMultiplier, true);
		}
	}

	// Run once in second to clean up the trackedBalls list
	private IEnumerator cleanUp() {
		// Destroyed or disabled balls may never fire OnTriggerExit, so stale entries would keep
		// the wall stopped; purge them each second.
		while(true) {
			// Copy the keys because entries are removed while iterating.
			List<GameObject> objs = new List<GameObject>(trackedBalls.Keys);
			foreach (GameObject obj in objs) {
				// Unity's overloaded == catches destroyed objects that are not truly null.
				if (obj == null || obj.Equals(null) || !obj.activeInHierarchy) {
					trackedBalls.Remove(obj);
				}
			}
			yield return new WaitForSeconds(1f);
		}
	}

	private void OnTriggerExit(Collider other) {
		if (other.CompareTag ("Ball") && trackedBalls.ContainsKey (other.gameObject)) {
			trackedBalls.Remove (other.gameObject);
		}
	}

	private void OnTriggerEnter(Collider other) {
		if (other.CompareTag ("Ball") && !trackedBalls.ContainsKey (other.gameObject)) {
			// Value is the entry time; duplicates are skipped since Add would throw.
			trackedBalls.Add (other.gameObject, Time.time);
		}
	}
}
