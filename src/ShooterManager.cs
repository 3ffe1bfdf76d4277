/*
 * Runs the player's launcher: it aims from arrow keys, mouse, touch or an automatic targeting
 * sweep, fires the current ball, and keeps the queue of current, next and parked balls and the
 * three powerup preview balls in step. setup must run before anything else, since input handling,
 * shooting and the previews all read currentBall and nextBall. Each shot passes the ball to
 * BallsManager, moves the queue forward, recolours the previews and records the seconds since the
 * previous shot. The chargeOn flag is shared: toggleCharge flips it, setCurrentBall and chargeBall
 * apply it to balls, and shoot reads it to decide scoring.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShooterManager : MonoBehaviour {
	public GameObject ShooterBallSpawnPoint;
	public GameObject CurrentBallSpawnPoint;
	public GameObject NextBallSpawnPoint;
	public GameObject TempBallSpawnPoint;
	public GameObject powerup1BallSpawnPoint;
	public GameObject powerup2BallSpawnPoint;
	public GameObject powerup3BallSpawnPoint;
	public GameObject powerupMenu;
	public GameObject tutorial;

	public Text powerup1BallCountText;
	public Text powerup2BallCountText;
	public Text powerup3BallCountText;

	public float ArrowSpeed = 500f;
	public float BallSpeed = 20f;
	public GameObject Plane;
	public int NumberOfColour = 4;
	public bool autoMode;

	Level level;

	/// <summary>
	/// Queue slots: currentBall is fired next and nextBall waits behind it; lastBall is the most
	/// recently fired ball, which shoot checks before allowing another shot.
	/// </summary>
	GameObject nextBall = null;
	GameObject currentBall = null;
	GameObject lastBall = null;
	GameObject powerup1Ball;
	GameObject powerup2Ball;
	GameObject powerup3Ball;

	/// <summary>
	/// Holds the standard ball set aside at TempBallSpawnPoint while a powerup ball sits in the
	/// current slot; it returns to the current slot after the powerup is fired or cancelled.
	/// </summary>
	GameObject tempBall;
	ParticleSystem guideLineParticle;

	/// <summary>
	/// Single-bit layer masks built in Awake so each raycast only hits the plane, the UI or balls.
	/// </summary>
	int rayCastLayerMask;
	int rayCastUILayerMask;
	int rayCastBallLayerMask;

	BallsManager ballsManager;
	PowerupManager powerupManager;
	AudioManager audioMgr;

	private static System.Random dice = new System.Random();

	//Tutorial stuff
	bool chargeOn = true;
	/// <summary>
	/// Per colour, counts standard balls fired while charge is off; shoot uses it to decide when to
	/// show the tip.
	/// </summary>
	Dictionary<BallColour, int> unchargedBallMap = new Dictionary<BallColour, int>();

	//Logging stuff
	float lastShootTime = 0f;
	/// <summary>
	/// Keys are the intervals in seconds between consecutive shots, kept sorted so
	/// getMeanResponseTime can index the middle one; keys must be unique, which is why shoot
	/// jitters repeated intervals.
	/// </summary>
	SortedList<float, bool> shootResponsiveTimeList = new SortedList<float, bool>();

	void Awake() {
		rayCastLayerMask = (1 << LayerMask.NameToLayer ("Plane"));
		rayCastUILayerMask = (1 << LayerMask.NameToLayer ("UI"));
		rayCastBallLayerMask = (1 << LayerMask.NameToLayer ("Ball"));

		// GetComponentInParent searches this object and then its ancestors.
		ballsManager = this.gameObject.GetComponentInParent<BallsManager> ();
		powerupManager = this.gameObject.GetComponentInParent<PowerupManager> ();
		audioMgr = this.gameObject.GetComponentInParent<AudioManager> ();
		guideLineParticle = this.GetComponentInChildren<ParticleSystem>();
	}

	/// <summary>
	/// nextBall is created before the current ball because setupPowerup reads the colours of both.
	/// </summary>
	public void setup(Level level) {
		this.level = level;
		nextBall = createUpcomingBall (NextBallSpawnPoint.transform.position);
		setCurrentBall (createUpcomingBall (CurrentBallSpawnPoint.transform.position), true);
		powerupManager.setup ();
		setupPowerup ();
		powerupManager.checkIfLevelGiveFreePowerup ();
	}

	// Update is called once per frame
	void Update(){
		if (GameController.controller.isPlaying()) {
			if (Input.GetKey (KeyCode.RightArrow) || Input.GetKey (KeyCode.LeftArrow)) {
				Quaternion lastRotation = transform.rotation;
				Vector3 dir = Vector3.up;

				if (Input.GetKey (KeyCode.LeftArrow)) {
					dir = Vector3.down;
				}

				// Rotates about the y axis; if the yaw then falls between 90 and 270 degrees, the
				// rotation before this frame is restored. For example, a turn from 89 to 91
				// degrees is undone, so the arrow stays in the forward half.
				transform.Rotate (dir * ArrowSpeed * Time.deltaTime);
				if (transform.localEulerAngles.y <= 270f) {
					if (transform.localEulerAngles.y >= 90) {
						transform.rotation = lastRotation;
					}
				}

				// Clears the guideline so it redraws along the new aim.
				resetAndPlayGuidelineParticle (true);
			}

			// In demo mode the first frame only records the time; after that a shot fires once
			// pace seconds have passed since lastShootTime. shoot updates lastShootTime only when
			// it actually fires, so a refused shot is retried on the next frame.
			if (GameController.controller.demoMode) {
				if (lastShootTime == 0) {
					lastShootTime = Time.time;
				} else if (Time.time - lastShootTime > GameController.controller.pace) {
					autoShoot ();
				}
			} else {
				// The else-if chain handles at most one action per frame, in this order of
				// priority.
				if (autoMode && Input.GetKeyUp (KeyCode.Space)) {
					autoShoot ();
				} else if (Input.GetKeyUp(KeyCode.Space)) {
					shoot ();
				} else if (Input.GetKeyUp(KeyCode.B) && powerup2Ball != null) {
					handleClickOnPowerup(BallColour.PowerupBomb, powerup2Ball.GetComponent<BallManager>());
				} else if (Input.GetKeyUp(KeyCode.T) && powerup1Ball != null) {
					handleClickOnPowerup(BallColour.PowerupTwin, powerup1Ball.GetComponent<BallManager>());
				} else if (Input.GetKeyUp(KeyCode.R) && powerup3Ball != null) {
					handleClickOnPowerup(BallColour.PowerupRainbow, powerup3Ball.GetComponent<BallManager>());
				} else if (Input.GetMouseButtonUp (2) && Input.touchCount == 0) {
					toggleCharge ();
				} else if (Input.GetMouseButtonUp (1) && Input.touchCount == 0) {
					swapUpcomingBalls (true);
				} else if (Input.GetMouseButtonUp (0)) {
					handleInput(Input.mousePosition, true);
				} else {
					// A finished touch shoots and ends the loop; moving and resting touches only aim
					// and refresh the guideline.
					foreach(Touch currTouch in Input.touches) {
						if (currTouch.phase == TouchPhase.Ended) {
							handleInput(currTouch.position, true);
							break;
						} else if (currTouch.phase != TouchPhase.Canceled && currTouch.phase != TouchPhase.Began) {
							handleInput (currTouch.position, false);
							resetAndPlayGuidelineParticle (false);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A running guideline is restarted only when clearParticle is true, and a stopped one is
	/// always restarted. Simulate(5f) advances the system five seconds, so the line shows at full
	/// length at once.
	/// </summary>
	private void resetAndPlayGuidelineParticle(bool clearParticle) {
		if (GameController.controller.demoMode) {
			return;
		}

		if (guideLineParticle.isPlaying) {
			if (clearParticle) {
				guideLineParticle.Clear();
				guideLineParticle.Simulate(5f);
				guideLineParticle.Play ();
			}
		} else {
			guideLineParticle.Clear();
			guideLineParticle.Simulate(5f);
			guideLineParticle.Play ();
		}
	}

	/// <summary>
	/// Does nothing when no balls are in play; otherwise it casts a fan of rays, picks a target
	/// ball, turns the launcher toward it and shoots.
	/// </summary>
	private void autoShoot() {
		if (ballsManager.isNoMoreBallsInPlay ()) {
		} else {
			BallManager currentBallMgr = currentBall.GetComponent<BallManager>();
			BallManager nextBallMgr = nextBall.GetComponent<BallManager>();
			BallManager currentBallMatchingBall = null;
			BallManager nextBallMatchingBall = null;
			HashSet<BallManager> hittedBalls = new HashSet<BallManager> ();

			RaycastHit hit;
			// Builds a direction tilted 15 degrees about x and an axis perpendicular to it and to
			// right, then swings the direction -90 degrees about that axis. The loop adds 2
			// degrees before each cast, so the 90 rays run from -88 to +90 degrees across the
			// forward half.
			Vector3 forward = new Vector3(0,0,10);
			Vector3 dir = Quaternion.AngleAxis (15, Vector3.right) * forward;
			Vector3 axis = Vector3.Cross(dir, Vector3.right);			// cross product to get the perpendicular axis point
			dir = Quaternion.AngleAxis (-90, axis) * dir;

			// Stoopid way to do a ball detection
			for (int i = 1; i <= 90; i++) {
				dir = Quaternion.AngleAxis (2, axis) * dir;
				if (Physics.Raycast (ShooterBallSpawnPoint.transform.position, dir, out hit, Mathf.Infinity, rayCastBallLayerMask)) {
					BallManager hittedBallMgr = hit.collider.gameObject.GetComponent<BallManager> ();
					hittedBalls.Add (hittedBallMgr);
					// For each queued colour this keeps the matching ball with the most connected
					// balls; when two are tied, the earlier ray wins.
					if (currentBallMgr.getBallColour().Equals(hittedBallMgr.getBallColour())) {
						if (currentBallMatchingBall == null || hittedBallMgr.getNumberOfConnectedBall() > currentBallMatchingBall.getNumberOfConnectedBall()) {
							currentBallMatchingBall = hittedBallMgr;
						}
					}
					if (nextBallMgr.getBallColour().Equals(hittedBallMgr.getBallColour())) {
						if (nextBallMatchingBall == null || hittedBallMgr.getNumberOfConnectedBall() > nextBallMatchingBall.getNumberOfConnectedBall()) {
							nextBallMatchingBall = hittedBallMgr;
						}
					}
				}
			}

			BallManager targetBall = null;
			// When both colours have a match, the larger group wins and a tie goes to the next
			// ball. Choosing the next ball swaps it silently into the current slot so that it is
			// the one shoot fires.
			if (currentBallMatchingBall != null && nextBallMatchingBall != null) {
				if (currentBallMatchingBall.getNumberOfConnectedBall() > nextBallMatchingBall.getNumberOfConnectedBall()) {
					targetBall = currentBallMatchingBall;
				} else {
					targetBall = nextBallMatchingBall;
					swapUpcomingBalls (false);
				}
			} else if (currentBallMatchingBall != null) {
				targetBall = currentBallMatchingBall;
			} else if (nextBallMatchingBall != null) {
				targetBall = nextBallMatchingBall;
				swapUpcomingBalls(false);
			} else if (hittedBalls.Count > 0) {
				// Only reached with no colour match; if no ray hit any ball there is no target and
				// the shot keeps the current aim.
				BallManager[] arr = new BallManager[hittedBalls.Count];
				hittedBalls.CopyTo(arr);
				// dice.Next has an exclusive upper bound, so any hit ball can be picked.
				targetBall = arr [dice.Next (0, hittedBalls.Count)];
			}

			if (targetBall != null) {
				// Points straight at the target and skips the forward-half limit that manual
				// aiming applies.
				Vector3 targetPosDir = (targetBall.transform.position - this.transform.position).normalized;
				Quaternion lookRotation = Quaternion.LookRotation (targetPosDir, Plane.transform.up);

				this.transform.rotation = lookRotation;
			}
			shoot ();
		}
	}

	/// <summary>
	/// Raycasts in priority order. A UI hit swallows the input. Otherwise, if canShoot is true and
	/// the hit is a queued or preview ball, clicking it acts on the queue. Otherwise a plane hit
	/// aims and may shoot. A hit on a ball that isn't in the queue falls through to the plane test.
	/// </summary>
	void handleInput(Vector3 position, bool canShoot) {
		Ray ray = Camera.main.ScreenPointToRay (position);
		RaycastHit rayCastHit;
		if (Physics.Raycast (ray, out rayCastHit, Mathf.Infinity, rayCastUILayerMask)) {
		} else if (canShoot && Physics.Raycast(ray, out rayCastHit, Mathf.Infinity, rayCastBallLayerMask) && rayCastHit.collider.gameObject.GetComponent<BallManager> ().isUpcomingBall) {
			// Clicking the current ball toggles charge and clicking the next ball swaps the two;
			// the preview balls count as upcoming balls too, so clicking one selects that powerup.
			if (rayCastHit.collider.gameObject.Equals (currentBall)) {
				toggleCharge ();
			} else if (rayCastHit.collider.gameObject.Equals (nextBall)) {
				swapUpcomingBalls (true);
			} else if (rayCastHit.collider.gameObject.Equals (powerup1Ball)) {
				handleClickOnPowerup(BallColour.PowerupTwin, powerup1Ball.GetComponent<BallManager>());
			} else if (rayCastHit.collider.gameObject.Equals (powerup2Ball)) {
				handleClickOnPowerup(BallColour.PowerupBomb, powerup2Ball.GetComponent<BallManager>());
			} else if (rayCastHit.collider.gameObject.Equals (powerup3Ball)) {
				handleClickOnPowerup(BallColour.PowerupRainbow, powerup3Ball.GetComponent<BallManager>());
			}
		} else if (Physics.Raycast (ray, out rayCastHit, Mathf.Infinity, rayCastLayerMask)) {
			// The aim point is raised 0.3 units in y above the plane hit.
			Vector3 targetPos = new Vector3 (rayCastHit.point.x, rayCastHit.point.y + 0.3f, rayCastHit.point.z);
			Vector3 targetPosDir = (targetPos - this.transform.position).normalized;
			Quaternion lookRotation = Quaternion.LookRotation (targetPosDir, Plane.transform.up);

			// Restrict the arrow not to point backwards
			if (lookRotation.eulerAngles.y > 270 || lookRotation.eulerAngles.y < 90) {
				this.transform.rotation = lookRotation;
				if (canShoot) {
					shoot ();
				}
			}
		}
	}

	/// <summary>
	/// First case: the same powerup is clicked again, so the powerup is cancelled and the parked
	/// ball returns. Third case: the player switches from one powerup to another; tempBall must
	/// already hold the parked ball. Second case: a standard ball is parked and a powerup ball
	/// replaces it. When none of these apply, the powerup menu opens.
	/// </summary>
	void handleClickOnPowerup(BallColour powerup, BallManager powerupBallMgr) {
		audioMgr.play (AudioManager.SWAP_BALL_SFX);
		if (currentBall.GetComponent<BallManager> ().getBallColour ().Equals (powerup)) {
			//Case 1: Click on same powerup
			getBallsManager ().kill (currentBall, false);
			// With no parked ball, the next ball moves up and a new next ball is made.
			if (tempBall != null) {
				setCurrentBall (tempBall, true);
				tempBall = null;
			} else {
				setCurrentBall (nextBall, true);
				nextBall = createUpcomingBall (NextBallSpawnPoint.transform.position);
				setupPowerup ();
			}
		} else if (currentBall.GetComponent<BallManager> ().getBallColour ().powerup && PowerupManager.hasPowerup (powerupBallMgr.getBallColour ())) {
			//Case 3: On powerup and wish to click on other powerups
			getBallsManager ().kill (currentBall, false);
			// The new powerup ball carries the colours of the parked ball and the next ball.
			currentBall = createPowerupBall(CurrentBallSpawnPoint.transform.position, powerup, tempBall.GetComponent<BallManager>().getBallColour(), nextBall.GetComponent<BallManager>().getBallColour());
			setCurrentBall(currentBall, true);
		} else if (PowerupManager.hasPowerup (powerupBallMgr.getBallColour ())) {
			//Case 2: On standard ball and wish to click on powerup
			tempBall = currentBall;
			tempBall.transform.position = TempBallSpawnPoint.transform.position;
			currentBall = createPowerupBall(CurrentBallSpawnPoint.transform.position, powerup, currentBall.GetComponent<BallManager>().getBallColour(), nextBall.GetComponent<BallManager>().getBallColour());
			setCurrentBall(currentBall, true);
		} else {
			powerupMenu.GetComponent<PowerupMenuManager>().showPowerupMenu ();
		}
	}

	void shoot() {
		//lastBall should be dead at this point (after collision), if not don't shoot?
		if (lastBall == null || !lastBall.activeInHierarchy || lastBall.Equals (currentBall) || lastBall.Equals (nextBall) || lastBall.GetComponent<BallManager>().hasCollidedWithBottomWall || lastBall.GetComponent<BallManager> ().hasCollidedWithOtherBall) {
			guideLineParticle.Stop ();
			guideLineParticle.Clear ();

			BallManager currentBallMgr = currentBall.GetComponent<BallManager> ();
			// Copying the launcher rotation makes the relative forward impulse follow the aim.
			currentBall.transform.position = ShooterBallSpawnPoint.transform.position;
			currentBall.transform.rotation = this.transform.rotation;
			currentBallMgr.isUpcomingBall = false;

			// A bomb never triggers score, any other powerup always does, and a standard ball does
			// so only while charge is on.
			if (currentBallMgr.getBallColour ().Equals (BallColour.PowerupBomb)) {
				currentBallMgr.canTriggerScore = false;
			} else {
				currentBallMgr.canTriggerScore = currentBallMgr.getBallColour ().powerup || chargeOn;
			}

			// Show a tip when many uncharged balls of several colours have been shot
			if (!PlayerPrefs.HasKey (PlayerPrefKeys.PLAYER_PREFS_UNCHARGE_WARNING_PROMPT_COUNT_KEY) || PlayerPrefs.GetInt (PlayerPrefKeys.PLAYER_PREFS_UNCHARGE_WARNING_PROMPT_COUNT_KEY) > 0) {
				if (!chargeOn && !currentBallMgr.getBallColour ().powerup) {
					if (unchargedBallMap.ContainsKey (currentBallMgr.getBallColour ())) {
						unchargedBallMap [currentBallMgr.getBallColour ()]++;
					} else {
						unchargedBallMap.Add (currentBallMgr.getBallColour (), 1);
					}

					if (unchargedBallMap.Keys.Count >= 3) {
						int frequentColourCount = 0;
						foreach (KeyValuePair<BallColour, int> entry in unchargedBallMap) {
							if (entry.Value >= 3) {
								frequentColourCount++;
							}
						}
						if (frequentColourCount >= 3) {
							tutorial.GetComponent<TutorialManager> ().showTip ();
							unchargedBallMap.Clear ();
						}
					}
				}
			}

			// The fired ball leaves uncharged; its scoring was already decided through
			// canTriggerScore.
			chargeBall (currentBall, false, false);
			currentBallMgr.playTrailingParticle ();

			Rigidbody currentBallRB = currentBall.GetComponent<Rigidbody> ();
			currentBallRB.AddRelativeForce (Vector3.forward * BallSpeed, ForceMode.Impulse);
			getBallsManager ().addBallInPlay (currentBall);

			BallColour currentBallColour = currentBall.GetComponent<BallManager>().getBallColour();
			if (currentBallColour.powerup) {
				powerupManager.usePowerup (currentBallColour);
				if (!GameController.controller.demoMode) {
					audioMgr.playVary (AudioManager.SHOOT_POWERUP_SFX);
				}

				// Twin discards both the parked ball and the next ball and fills both slots with
				// new balls. Other powerups bring the parked ball back to the current slot and
				// leave the next ball in place.
				if (currentBallColour.Equals (BallColour.PowerupTwin)) {
					lastBall = currentBall;

					//Discard the extra powerup ball
					getBallsManager ().kill (tempBall, false);
					getBallsManager ().kill (nextBall, false);

					setCurrentBall (createUpcomingBall (CurrentBallSpawnPoint.transform.position), false);
					nextBall = createUpcomingBall (NextBallSpawnPoint.transform.position);
				} else {
					lastBall = currentBall;
					setCurrentBall (tempBall, false);
				}
			} else {
				if (!GameController.controller.demoMode) {
					audioMgr.playVary (AudioManager.SHOOT_STANDARD_SFX);
				}
				lastBall = currentBall;
				setCurrentBall(nextBall, false);
				nextBall = createUpcomingBall (NextBallSpawnPoint.transform.position);
			}
			// Recolours the previews to match the new current and next pair.
			setupPowerup ();

			// The first shot only records the time. When an interval is already a key, up to
			// 0.0001 of random jitter is added until the key is unique, because SortedList.Add
			// throws on a duplicate key. For example, a second 0.5 becomes a value such as
			// 0.50004.
			if (lastShootTime == 0) {
				lastShootTime = Time.time;
			} else {
				if (shootResponsiveTimeList.ContainsKey (Time.time - lastShootTime)) {
					float key = Time.time - lastShootTime + (float)(dice.NextDouble () / 10000);
					while (shootResponsiveTimeList.ContainsKey(key)) {
						key = Time.time - lastShootTime + (float)(dice.NextDouble () / 10000);
					}

					shootResponsiveTimeList.Add (key, true);
					lastShootTime = Time.time;
				} else {
					shootResponsiveTimeList.Add (Time.time - lastShootTime, true);
					lastShootTime = Time.time;
				}
			}
		}
	}

	// Replaces each upcoming ball whose colour is no longer deployed
	public void checkUpComingBall(Dictionary<BallColour, List<GameObject>> colourDeployed) {
		// Powerup balls are never replaced. A colour counts as gone when it is missing from
		// colourDeployed or its list is empty. The next slot is checked first; if the current ball
		// is replaced, it takes the possibly new next ball and another next ball is created. Old
		// balls are killed only after both checks, and the previews are refreshed only if
		// something changed.
		BallManager currentBallMgr = currentBall.GetComponent<BallManager> ();
		BallManager nextBallMgr = nextBall.GetComponent<BallManager> ();

		List<GameObject> oldBalls = new List<GameObject> ();

		if (!nextBallMgr.getBallColour ().powerup) {
			if (!colourDeployed.ContainsKey(nextBallMgr.getBallColour()) || colourDeployed[nextBallMgr.getBallColour()].Count == 0) {
				GameObject oldNextBall = nextBall;
				nextBall = createUpcomingBall (NextBallSpawnPoint.transform.position);
				oldBalls.Add (oldNextBall);
			}
		}
		if (!currentBallMgr.getBallColour ().powerup) {
			if (!colourDeployed.ContainsKey(currentBallMgr.getBallColour()) || colourDeployed[currentBallMgr.getBallColour()].Count == 0) {
				GameObject oldBall = currentBall;
				setCurrentBall (nextBall, false);
				nextBall = createUpcomingBall (NextBallSpawnPoint.transform.position);
				oldBalls.Add (oldBall);
			}
		}
		if (oldBalls.Count > 0) {
			foreach (GameObject oldBall in oldBalls) {
				getBallsManager ().kill (oldBall, false);
			}

			setupPowerup ();
		}
	}

	public void clearUpComingBall() {
		// Only the two queue balls are killed; tempBall and the preview balls are left as they
		// are.
		getBallsManager ().kill (currentBall, false);
		getBallsManager ().kill (nextBall, false);
	}

	/// <summary>
	/// Applies the current charge state, moves the ball to the current slot and gives the guideline
	/// the ball's material colour.
	/// </summary>
	void setCurrentBall(GameObject ball, bool resetGuidelineParticle) {
		currentBall = ball;
		chargeBall (currentBall, true, false);
		currentBall.transform.position = CurrentBallSpawnPoint.transform.position;
		guideLineParticle.startColor = currentBall.GetComponent<Renderer> ().material.color;
		if (resetGuidelineParticle) {
			resetAndPlayGuidelineParticle (true);
		}
	}

	private GameObject createUpcomingBall(Vector3 spawnPosition) {
		GameObject ball = getBallsManager ().create (spawnPosition, true);
		// Marking the ball as upcoming lets handleInput treat a click on it as a queue action.
		ball.GetComponent<BallManager> ().isUpcomingBall = true;
		return ball;
	}

	private GameObject createPowerupBall(Vector3 spawnPosition, BallColour powerupColour, BallColour ballColour1, BallColour ballColour2) {
		GameObject ball = getBallsManager ().createPowerup (spawnPosition, powerupColour, ballColour1, ballColour2);
		ball.GetComponent<BallManager> ().isUpcomingBall = true;
		return ball;
	}

	public void swapUpcomingBalls(bool playSound) {
		GameObject oldCurrentBall = currentBall;

		if (playSound && !GameController.controller.demoMode) {
			audioMgr.play (AudioManager.SWAP_BALL_SFX);
		}

		// While a powerup is current, the next ball moves up, the parked ball takes the next slot
		// and the powerup ball is killed, so the powerup is cancelled unused. Otherwise the
		// current and next balls simply trade places. Either way, the ball placed in the next slot
		// is uncharged.
		if (currentBall.GetComponent<BallManager> ().getBallColour ().powerup) {
			//On empowerment, swap the tempBall and nextBall
			setCurrentBall (nextBall, true);
			nextBall = tempBall;
			nextBall.transform.position = NextBallSpawnPoint.transform.position;
			chargeBall (nextBall, false, true);
			getBallsManager ().kill (oldCurrentBall, false);	//Dispose extra powerup ball on current
		} else {
			//Flip to next ball
			setCurrentBall (nextBall, true);
			nextBall = oldCurrentBall;
			nextBall.transform.position = NextBallSpawnPoint.transform.position;
			chargeBall (nextBall, false, true);
		}
	}

	/// <summary>
	/// Powerup and special balls are never changed. Other balls are charged only when toCharge and
	/// chargeOn are both true. overrideSwitch is passed through to BallManager.charge.
	/// </summary>
	void chargeBall(GameObject ball, bool toCharge, bool overrideSwitch) {
		BallManager ballMgr = ball.GetComponent<BallManager> ();
		if (ballMgr.getBallColour ().powerup || ballMgr.getBallColour ().special) {
			//Nothing
		} else if (toCharge && chargeOn) {
			ballMgr.charge (true, overrideSwitch);
		} else {
			ballMgr.charge (false, overrideSwitch);
		}
	}

	public void toggleCharge() {
		// Charge can be toggled only on levels allowing more than three colours, and only while
		// the current ball is standard. Turning charge on clears the uncharged tally.
		if (level.ColoursAllow > 3) {
			BallColour currentBallColour = currentBall.GetComponent<BallManager> ().getBallColour ();
			if (!currentBallColour.special && !currentBallColour.powerup) {
				if (chargeOn) {
					chargeOn = false;
					if (!GameController.controller.demoMode) {
						audioMgr.play (AudioManager.CHARGE_OFF_SFX);
					}
				} else {
					chargeOn = true;
					if (!GameController.controller.demoMode) {
						audioMgr.play (AudioManager.CHARGE_ON_SFX);
					}
					unchargedBallMap.Clear ();
				}
				chargeBall (currentBall, chargeOn, true);
			}
		}
	}

	/// <summary>
	/// Demo mode gets no preview balls; the counts are updated after all three previews are set up.
	/// </summary>
	private void setupPowerup() {
		if (!GameController.controller.demoMode) {
			powerup1Ball = setupPowerup (BallColour.PowerupTwin, powerup1Ball, powerup1BallSpawnPoint);
			powerup2Ball = setupPowerup (BallColour.PowerupBomb, powerup2Ball, powerup2BallSpawnPoint);
			powerup3Ball = setupPowerup (BallColour.PowerupRainbow, powerup3Ball, powerup3BallSpawnPoint);
			powerupManager.updatePowerupCounts ();
		}
	}

	/// <summary>
	/// If the powerup is allowed, the preview is created when missing, or else recoloured to the
	/// current and next pair unless either of them is a SpecialBubble. If it isn't allowed, the
	/// preview is destroyed and null is returned for the caller to store.
	/// </summary>
	private GameObject setupPowerup(BallColour powerupType, GameObject powerupBall, GameObject spawnPoint) {
		if (PowerupManager.allowPowerup(powerupType)) {
			BallColour currentBallColour = currentBall.GetComponent<BallManager>().getBallColour();
			BallColour nextBallColour = nextBall.GetComponent<BallManager>().getBallColour();

			if (powerupBall == null) {
				powerupBall = createPowerupBall (spawnPoint.transform.position, powerupType, currentBallColour, nextBallColour);
			} else if (!currentBallColour.Equals(BallColour.SpecialBubble) && !nextBallColour.Equals(BallColour.SpecialBubble)){
				powerupBall.GetComponent<BallMaterialManager> ().setMaterial(powerupType, currentBallColour, nextBallColour);
			}
		} else {
			Destroy(powerupBall);
			powerupBall = null;
		}
		return powerupBall;
	}

	private BallsManager getBallsManager() {
		// Falls back to a fresh parent lookup if the reference from Awake is null.
		if (ballsManager == null) {
			ballsManager = this.GetComponentInParent<BallsManager> ();
		}
		return ballsManager;
	}

	public float getMeanResponseTime() {
		if (shootResponsiveTimeList.Count > 0) {
			// Returns the key at index Count/2 of the sorted intervals. For example, keys 0.4, 0.9
			// and 1.2 give index 1, so 0.9; with four keys it returns the third. Returns 1 when no
			// interval has been recorded.
			return shootResponsiveTimeList.Keys[Mathf.FloorToInt(shootResponsiveTimeList.Count / 2)];
		}
		Debug.Log ("[RTD] ShooterManager.getMeanResponseTime() shootResponsiveTimeList.Count=" + shootResponsiveTimeList.Count);
		return 1;
	}
}
