/*
 * Colours a ball's trailing particles by setting colour-over-lifetime to a random blend between
 * two gradients. setup chooses them from the main ball colour: the twin powerup blends its two
 * given colours, the rainbow powerup blends a rainbow with its reverse, and a non-powerup ball
 * derives both from its existing material. Awake caches the particle system on the same object,
 * which setup, play and stop then use.
 */
using UnityEngine;

public class TrailingParticle : MonoBehaviour {

	private ParticleSystem particleSys;

	void Awake() {
		this.particleSys = this.GetComponent<ParticleSystem>();
	}

	public void setup(BallColour mainBallColour, BallColour ballColour1, BallColour ballColour2,
		Material existingMaterial) {
		// Powerup colours other than twin and rainbow keep the particle system's current colours.
		if (mainBallColour.powerup) {
			if (mainBallColour.Equals (BallColour.PowerupTwin)) {
				this.setupPowerupTwin (ballColour1, ballColour2);
			} else if (mainBallColour.Equals (BallColour.PowerupRainbow)) {
				this.setupPowerupRainbow ();
			}
		} else {
			this.setupStandard (existingMaterial);
		}
	}

	private void setupPowerupRainbow() {
		Gradient gradient1 = new Gradient ();
		Gradient gradient2 = new Gradient ();

		// Alpha stays opaque to the halfway point and fades to clear at the end; past its last key
		// at 0.8, the gradient holds magenta.
		gradient1.SetKeys(
			new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.yellow, 0.2f), new GradientColorKey(Color.green, 0.3f),
				new GradientColorKey(Color.cyan, 0.5f), new GradientColorKey(Color.blue, 0.6f), new GradientColorKey(Color.magenta, 0.8f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) }
		);

		// The same hues run in reverse, so each particle takes a colour somewhere between the two
		// orders.
		gradient2.SetKeys(
			new GradientColorKey[] { new GradientColorKey(Color.magenta, 0.0f), new GradientColorKey(Color.blue, 0.2f), new GradientColorKey(Color.cyan, 0.3f),
				new GradientColorKey(Color.green, 0.5f), new GradientColorKey(Color.yellow, 0.6f), new GradientColorKey(Color.red, 0.8f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) }
		);

		var col = this.particleSys.colorOverLifetime;
		col.color = new ParticleSystem.MinMaxGradient(gradient1, gradient2);
	}

	private void setupPowerupTwin(BallColour ballColour1, BallColour ballColour2) {
		// Requires a material under Resources at Materials/Ball/ named O followed by the colour's
		// name.
		Material mat1 = Resources.Load("Materials/Ball/O" + ballColour1.name, typeof(Material)) as Material;
		Material mat2 = Resources.Load("Materials/Ball/O" + ballColour2.name, typeof(Material)) as Material;

		// Each gradient runs from one calculateColour variant through the material colour at 0.3
		// to the other variant, one gradient per twin colour.
		Color mat1Paler = BallParticleUtil.calculateColour (false, mat1.color);
		Color mat2Paler = BallParticleUtil.calculateColour (false, mat2.color);

		Color mat1Darker = BallParticleUtil.calculateColour (true, mat1.color);
		Color mat2Darker = BallParticleUtil.calculateColour (true, mat2.color);

		Gradient gradient1 = new Gradient ();
		Gradient gradient2 = new Gradient ();

		gradient1.SetKeys(
			new GradientColorKey[] { new GradientColorKey(mat1Paler, 0.0f), new GradientColorKey(mat1.color, 0.3f), new GradientColorKey(mat1Darker, 1.0f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) }
		);

		gradient2.SetKeys(
			new GradientColorKey[] { new GradientColorKey(mat2Paler, 0.0f), new GradientColorKey(mat2.color, 0.3f), new GradientColorKey(mat2Darker, 1.0f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) }
		);

		// colorOverLifetime is a module view, so assigning through the local still changes the
		// particle system.
		var col = this.particleSys.colorOverLifetime;
		col.color = new ParticleSystem.MinMaxGradient(gradient1, gradient2);
	}

	private void setupStandard(Material existingMaterial) {
		Color existingMaterialPaler = BallParticleUtil.calculateColour (false, existingMaterial.color);
		// Applying the same conversion twice gives a further shifted tone for the end of the
		// second gradient.
		Color existingMaterial2ndTonePaler = BallParticleUtil.calculateColour (false, existingMaterialPaler);

		Color existingMaterialDarker = BallParticleUtil.calculateColour (true, existingMaterial.color);

		Gradient gradient1 = new Gradient ();
		Gradient gradient2 = new Gradient ();

		// The first gradient settles on the material colour from 0.3 on, while the second passes
		// through the other tones, so particles vary around the base colour.
		gradient1.SetKeys(
			new GradientColorKey[] { new GradientColorKey(existingMaterialPaler, 0.0f), new GradientColorKey(existingMaterial.color, 0.3f), new GradientColorKey(existingMaterial.color, 1.0f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) }
		);

		gradient2.SetKeys(
			new GradientColorKey[] { new GradientColorKey(existingMaterial.color, 0.0f), new GradientColorKey(existingMaterialDarker, 0.3f), new GradientColorKey(existingMaterial2ndTonePaler, 1.0f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) }
		);

		var col = this.particleSys.colorOverLifetime;
		col.color = new ParticleSystem.MinMaxGradient(gradient1, gradient2);
	}

	public void play() {
		this.particleSys.Play ();
	}

	public void stop() {
		this.particleSys.Stop ();
	}
}
