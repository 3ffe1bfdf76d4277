using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives one wall transform in two modes, a normal mode and a level mode that overrides it. Each
/// mode has its own moving flag and done flag.
/// </summary>
public class SmartWallManager : MonoBehaviour
{
	/*START - Inspector*/
	public GameObject smartWall;
	/*END - Inspector*/
	//variables
	private bool wallDoneMoving = false;
	private bool wallMoving = false;

	/// <summary>
	/// These are the level-mode flags. While either one is set, a normal-mode request starts
	/// nothing.
	/// </summary>
	private bool wallOverrideDoneMoving = false;
	private bool wallMovingOverride = false;

	private float currentSpeed = 0f; //current speed of the wall


	/*---Methods---*/

	//interface to stop the wall from moving(level mode override can stop the wall)
	public void stopMoving(bool levelMode)
	{
		if (levelMode) {
			wallMovingOverride = false; 
			currentSpeed = 0f;
		}
		wallMoving = false;
	}

	//reset() - resets the variables
	private void reset()
	{
		// A move still running would carry on beside the next one, so it is stopped.
		StopAllCoroutines ();
		wallDoneMoving = false;
		wallMoving = false;

		wallOverrideDoneMoving = false;
		wallMovingOverride = false;

		currentSpeed = 0f;
	}

	//interface to move the wall
	public void moveWall(Vector3 start)
	{
		// All flags are cleared first so the next moveWall(speed, levelMode) call can start a new
		// coroutine.
		reset ();
		//starts the wall behind the start card
		smartWall.transform.position = new Vector3 (smartWall.transform.position.x, start.y - 0.27f, start.z + 0.505f);
	}

	//move the wall
	//if smart wall - compares card played to the card on top
	//if level mode - will override the smart wall with a defined level value
	public void moveWall(float speed, bool levelMode)
	{
		
		//smartwall not going to parse detections it is levelmode is enabled
		if((levelMode && !wallMovingOverride && !wallOverrideDoneMoving) ||
			(!levelMode && !wallMoving && !wallMovingOverride && !wallDoneMoving && !wallOverrideDoneMoving))
		{

			if (!levelMode) {
				wallMoving = true;
				wallMovingOverride = false;
			} else {
				wallMoving = false;
				wallMovingOverride = true;
			}


			if (speed > currentSpeed) { 
				currentSpeed = speed;
			}

			currentSpeed = speed;

			StartCoroutine (moving (levelMode));
			
		}
		else if (levelMode && wallMovingOverride && !wallOverrideDoneMoving && speed > currentSpeed) {
			// A level-mode call while the override is already running only raises the speed. It
			// never lowers it.
			currentSpeed = speed;
		}
	}

	//moving the wall movement pass the hero
	IEnumerator moving(bool levelMode)
	{
		// The loop ends when play stops or stopMoving clears this mode's flag. The done flag then
		// blocks a restart until the next reset.
		while (GameController.controller.isPlaying () && ((wallMoving && !levelMode)
			|| (wallMovingOverride && levelMode)))
		{

			if(!levelMode)
			{
				// Normal mode moves in world space and stops at local z 4.5. Level mode moves in
				// local space and stops at local z -2.
				if (smartWall.transform.localPosition.z > 4.5) {
				
					smartWall.transform.position += smartWall.transform.forward * -1 * currentSpeed * Time.deltaTime;
					yield return new WaitForFixedUpdate ();
				}
				else {
					stopMoving (levelMode);
					wallDoneMoving = true;
				}
			}

			if (levelMode) 
			{
				if(smartWall.transform.localPosition.z > -2) {
				
					smartWall.transform.localPosition += smartWall.transform.forward * -1 * currentSpeed * Time.deltaTime;
					yield return new WaitForFixedUpdate ();

				}
				else {
					stopMoving (levelMode);
					wallOverrideDoneMoving = true;
				}
			}
		}
	}
}
