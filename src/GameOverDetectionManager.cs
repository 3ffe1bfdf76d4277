using System.Collections.Generic;
using UnityEngine;

public class GameOverDetectionManager : MonoBehaviour {

	private static float thresholdTriggerTime	= .5f;
	private static float gameoverTriggerTime	= 5.0f;
	private static int countdownFontSize		= 120;

	public GameObject warningArea;
	public GameObject menu;

	private TextDisplayManager textDisplayManager;
	private MenuManager menuManager;

	private GameObject countdownObj;

	// Flag to indicate that some balls had been on the top for a while
	// Timestamp keeps track of when the balls touch down on this area
	private Dictionary<GameObject,float> trackedBalls	= new Dictionary<GameObject,float> ();
	private float warningDisplayTime = 0;

	// Use this for initialization
	void Awake () {
		warningArea.SetActive(false);
		textDisplayManager = GetComponentInParent<TextDisplayManager> ();
		menuManager = menu.GetComponent<MenuManager>();
	}

	void FixedUpdate () {
		if (trackedBalls.Count > 0 && GameController.controller.isPlaying()) {
			bool showWarning = false;
			// Copy the keys first, because entries are removed while looping and a Dictionary
			// cannot change during its own enumeration.
			List<GameObject> keys = new List<GameObject> (trackedBalls.Keys);
			foreach (GameObject trackedBall in keys) {
				if (trackedBall == null || trackedBall.Equals (null) || !trackedBall.activeInHierarchy) { // handle when balls are removed during the counter..
					trackedBalls.Remove (trackedBall);
				} else if (trackedBalls [trackedBall] + thresholdTriggerTime < Time.time) {
					showWarning = true;
					break;
				}
			}
			toggleWarning (showWarning);
			displayCountdown ();
			// Game over needs the warning to have stayed up for gameoverTriggerTime seconds in a
			// row; toggleWarning resets warningDisplayTime to -1 whenever the warning drops, which
			// restarts the wait.
			if (GameController.controller.isPlaying() && showWarning && warningDisplayTime > 0 && warningDisplayTime + gameoverTriggerTime < Time.time) {
				menuManager.gameover ();
			}
		}
	}

	/// <summary>
	/// Leaving the zone rechecks the remaining balls at once, so the warning can drop without
	/// waiting for the next physics step.
	/// </summary>
	private void OnTriggerExit(Collider other) {
		if (other.CompareTag ("Ball") && trackedBalls.ContainsKey(other.gameObject)) {
			bool showWarning = false;
			trackedBalls.Remove (other.gameObject);
			if (trackedBalls.Count > 0) {
				List<GameObject> keys = new List<GameObject> (trackedBalls.Keys);
				foreach (GameObject trackedBall in keys) {
					if (trackedBall == null || trackedBall.activeInHierarchy == false) {
						trackedBalls.Remove (trackedBall);
					} else if (trackedBalls [trackedBall] + thresholdTriggerTime < Time.time) {
						showWarning = true;
						break;
					}
				}
			} else {

			}
			toggleWarning(showWarning);
		}
	}

	void OnTriggerEnter(Collider other) {
		// The first entry time is kept; a ball that enters again while still tracked does not
		// restart its timer.
		if (other.CompareTag ("Ball") && !trackedBalls.ContainsKey(other.gameObject)) {
			trackedBalls.Add (other.gameObject, Time.time);
		}
	}

	// Used to display a countdown text
	// This is done in the Game because collider triggers do not trigger on hidden objects
	// therefore cannot use warningArea.SetActive since this will prevent the collider trigger to listen to the ball
	void displayCountdown(){
		if (countdownObj == null && warningArea.activeSelf) {
			countdownObj = textDisplayManager.displayCountdown (Vector3.zero, (int)gameoverTriggerTime, countdownFontSize);
		}
	}

	/// <summary>
	/// The zone and timestamp change only on a real state change, so warningDisplayTime keeps the
	/// moment the warning first appeared.
	/// </summary>
	void toggleWarning(bool enableWarning){
		if (warningArea.activeSelf != enableWarning) {
			if (!enableWarning) {
				warningArea.SetActive (enableWarning);
				warningDisplayTime = -1;
				if (countdownObj != null) {
					Destroy (countdownObj);
				}
			} else {
				if (GameController.controller.isPlaying () == true) {
					warningArea.SetActive (enableWarning);
					warningDisplayTime = Time.time;
				}
				
			}
		} else if (!GameController.controller.isPlaying () && Time.timeScale > 0.0f) {
			warningArea.SetActive (false);
		}
	}
}
