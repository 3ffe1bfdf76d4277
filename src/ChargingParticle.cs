/*
 * Tints a charging particle effect from a ball material. Awake caches the ParticleSystem. setup
 * derives lighter and darker shades through BallParticleUtil and writes two gradients, and each
 * particle takes a colour between them. play and stop then drive the system.
 */
using UnityEngine;

public class ChargingParticle : MonoBehaviour {

    private ParticleSystem particleSys;

    void Awake()
    {
        this.particleSys = this.GetComponent<ParticleSystem>();
    }

    public void setup(Material existingMaterial)
    {

        // The shades are random on each call: lite is one lightening step, veryLite a second step
        // from lite, and dark one darkening step from the original colour.
        Color lite = BallParticleUtil.calculateColour(false, existingMaterial.color);
        Color veryLite = BallParticleUtil.calculateColour(false, lite);
        Color dark = BallParticleUtil.calculateColour(true, existingMaterial.color);

        Gradient colourOverLifetimeGradient1 = new Gradient();
        Gradient colourOverLifetimeGradient2 = new Gradient();

        // Both gradients start white, stay opaque until half the lifetime and fade to transparent
        // at the end. The first ends on the ball colour; the second passes through dark and ends
        // on veryLite.
        colourOverLifetimeGradient1.SetKeys(
          new GradientColorKey[] {
                new GradientColorKey(Color.white, 0.0f),
                new GradientColorKey(lite, 0.3f),
                new GradientColorKey(existingMaterial.color, 1)
          },
          new GradientAlphaKey[] {
                new GradientAlphaKey(1.0f, 0.0f),
                new GradientAlphaKey(1.0f, 0.5f),
                new GradientAlphaKey(0.0f, 1.0f)
          }
         );

        colourOverLifetimeGradient2.SetKeys(
          new GradientColorKey[] {
                new GradientColorKey(Color.white, 0.0f),
                new GradientColorKey(dark, 0.3f),
                new GradientColorKey(veryLite, 1)
          },
          new GradientAlphaKey[] {
                new GradientAlphaKey(1.0f, 0.0f),
                new GradientAlphaKey(1.0f, 0.5f),
                new GradientAlphaKey(0.0f, 1.0f)
          }
        );
        
        ParticleSystem.ColorOverLifetimeModule col = particleSys.colorOverLifetime;
        col.color = new ParticleSystem.MinMaxGradient(colourOverLifetimeGradient1, colourOverLifetimeGradient2);

    }

    public void play()
    {
        particleSys.Play();
    }

    public void stop()
    {
        particleSys.Stop();
        // Clear removes particles that are still alive, so the effect vanishes at once instead of
        // fading out.
        particleSys.Clear();
    }
}
