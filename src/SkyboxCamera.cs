/*
 * Animates a background camera: setup picks a random field of view, start orientation and spin
 * rates, raised slightly on levels with more than five layers, and Update then swings the field of
 * view back and forth and spins the camera each frame until setAnimateCamera(false).
 */
using UnityEngine;

public class SkyboxCamera : MonoBehaviour {
	Camera skyboxCamera;
	bool changeFOV = false;
	float fovRate = 0.005f;
	float changeFOVRate = 0f;
	bool animateCamera = true;
	float changeRotateXRate;
	float changeRotateYRate;
	float changeRotateZRate;

	private static System.Random dice = new System.Random();

	void Awake () {
		skyboxCamera = this.gameObject.GetComponent<Camera> ();
	}

	public void setup(Level level) {
		float layerFudge = 0f;
		// For example, 8 layers give a fudge of 3 × 0.002 = 0.006, added to every rate.
		if (level.LayersAllow > 5) {
			layerFudge = (level.LayersAllow - 5) * 0.002f;
		}
		if (dice.Next (0, 2) > 0) {
			changeFOV = true;
			fovRate = fovRate + layerFudge;
			if (dice.Next (0, 2) > 0) {
				changeFOVRate = fovRate;
			} else {
				changeFOVRate = fovRate * -1;
			}
		}
		skyboxCamera.fieldOfView = dice.Next (70, 110);
		changeRotateXRate = rollRate (layerFudge);
		changeRotateYRate = rollRate (layerFudge);
		changeRotateZRate = rollRate (layerFudge);

		this.gameObject.transform.Rotate (dice.Next (-360, 360), dice.Next (-360, 360), dice.Next (-360, 360));
	}

	public void setAnimateCamera(bool value) {
		animateCamera = value;
	}

	private float rollRate(float layerFudge) {
		// One call in three returns 0; otherwise the result is ±(0.005 to 0.009 + fudge), since
		// Next(5, 10) yields 5 to 9.
		int direction = dice.Next (0, 3);
		float rate = dice.Next(5, 10)/1000f + layerFudge;
		if (direction == 0) {
			return 0;
		} else if (direction == 1) {
			return rate;
		}  else {
			return rate * -1;
		}
	}

	// Update is called once per frame
	void Update () {
		if (animateCamera) {

			//Camera animation
			if (changeFOV && skyboxCamera.fieldOfView > 50 && skyboxCamera.fieldOfView < 130) {
				skyboxCamera.fieldOfView = skyboxCamera.fieldOfView + (changeFOVRate * Time.deltaTime);
			} else {
				changeFOVRate = changeFOVRate * -1;
				skyboxCamera.fieldOfView = skyboxCamera.fieldOfView + (changeFOVRate * 2 * Time.deltaTime);
			}

			// These rates are per frame and aren't scaled by deltaTime.
			this.gameObject.transform.Rotate (changeRotateXRate, changeRotateYRate, changeRotateZRate);
		}
	}
}
