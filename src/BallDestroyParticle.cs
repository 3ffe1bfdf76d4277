/*
 * Colours a ball-destruction particle effect to match how the ball was removed. Awake caches the
 * ParticleSystem on this GameObject. setup then picks one colour scheme and writes two gradients
 * into the colour-over-lifetime module, so setup must come after Awake and before play. Every
 * scheme passes its pair of gradients to a MinMaxGradient, so each particle takes a colour
 * randomly between the two. Material-based schemes use a ball material, loaded from Resources by
 * colour name or passed in, while the bomb and rainbow schemes use fixed colours.
 */
using UnityEngine;

public class BallDestroyParticle : MonoBehaviour, IDestroyParticleInterface
{

    /// <summary>
    /// Two orange tones, mixed with red and yellow in the bomb gradients.
    /// </summary>
    private static Color orange1 = new Color(1f, 0.79f, 0.325f);
    private static Color orange2 = new Color(1f, 0.5f, 0.337f);

    /// <summary>
    /// Assigned in Awake; every setup scheme, play and stop read it.
    /// </summary>
    private ParticleSystem particleSys;

    void Awake()
    {
        // Expects a ParticleSystem on this same GameObject, not on a child.
        this.particleSys = this.GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// The checks run in a fixed order: a bomb kill wins over the ball type, then powerup, then
    /// special, then plain. Powerup colours other than twin and rainbow, and special colours other
    /// than clouded, match no inner branch and leave the colour module as it was. Only the twin
    /// branch reads ballColour2, and existingMaterial is used only for plain balls.
    /// </summary>
    public void setup(BallColour mainBallColour, BallColour ballColour1, BallColour ballColour2, Material existingMaterial, bool killByBomb)
    {
        if (killByBomb)
        {
            this.setupBombExplosionColour();
        }
        else if (mainBallColour.powerup)
        {
            if (mainBallColour.Equals(BallColour.PowerupTwin))
            {
                this.setupPowerupTwin(ballColour1, ballColour2);
            }
            else if (mainBallColour.Equals(BallColour.PowerupRainbow))
            {
                this.setupPowerupRainbow();
            }
        }
        else if (mainBallColour.special)
        {
            if (mainBallColour.Equals(BallColour.SpecialClouded))
            {
                this.setupSpecialCloud(ballColour1);
            }
        }
        else
        {
            this.setupStandard(existingMaterial);
        }
    }

    /// <summary>
    /// A null ballColour1 returns without changing anything. Otherwise the clouded ball reuses the
    /// plain scheme with the material of its own colour; a colour named X loads the asset at
    /// Materials/Ball/OX.
    /// </summary>
    private void setupSpecialCloud(BallColour ballColour1)
    {
        if (ballColour1 != null)
        {
            Material material = Resources.Load("Materials/Ball/O" + ballColour1.name, typeof(Material)) as Material;
            this.setupStandard(material);
        }
    }

    /// <summary>
    /// The two gradients cycle red, yellow and the two oranges in different orders, so particles
    /// shift through fire colours. The first gradient stays opaque until 0.3 of the lifetime and
    /// fades out by the end. The second starts at 0.75 alpha and holds 0.6 from 0.25 onward.
    /// </summary>
    private void setupBombExplosionColour()
    {

        Gradient colourOverLifetimeGradient1 = new Gradient();
        Gradient colourOverLifetimeGradient2 = new Gradient();

        colourOverLifetimeGradient1.SetKeys(
          new GradientColorKey[] {
                new GradientColorKey(Color.red, 0.0f),
                new GradientColorKey(Color.yellow, 0.2f),
                new GradientColorKey(orange1, 0.3f),
                new GradientColorKey(orange2, 0.5f),
                new GradientColorKey(Color.red, 0.6f),
                new GradientColorKey(Color.yellow, 0.8f)
          },
          new GradientAlphaKey[] {
                new GradientAlphaKey(1.0f, 0.3f),
                new GradientAlphaKey(0.0f, 1.0f)
          }
         );

        colourOverLifetimeGradient2.SetKeys(
          new GradientColorKey[] {
                new GradientColorKey(Color.yellow, 0.0f),
                new GradientColorKey(orange1, 0.2f),
                new GradientColorKey(Color.red, 0.3f),
                new GradientColorKey(Color.yellow, 0.5f),
                new GradientColorKey(orange2, 0.6f),
                new GradientColorKey(Color.red, 0.8f)
          },
          new GradientAlphaKey[] {
                new GradientAlphaKey(0.75f, 0.0f),
                new GradientAlphaKey(0.6f, 0.25f)
          }
        );
        
        ParticleSystem.ColorOverLifetimeModule col = particleSys.colorOverLifetime;
        col.color = new ParticleSystem.MinMaxGradient(colourOverLifetimeGradient1, colourOverLifetimeGradient2);

    }

    /// <summary>
    /// Same timing and alpha as the bomb scheme, but one gradient runs the six rainbow colours
    /// forward and the other backward.
    /// </summary>
    private void setupPowerupRainbow()
    {

        Gradient colourOverLifetimeGradient1 = new Gradient();
        Gradient colourOverLifetimeGradient2 = new Gradient();

        colourOverLifetimeGradient1.SetKeys(
          new GradientColorKey[] {
                new GradientColorKey(Color.red, 0.0f),
                new GradientColorKey(Color.yellow, 0.2f),
                new GradientColorKey(Color.green, 0.3f),
                new GradientColorKey(Color.cyan, 0.5f),
                new GradientColorKey(Color.blue, 0.6f),
                new GradientColorKey(Color.magenta, 0.8f)
          },
          new GradientAlphaKey[] {
                new GradientAlphaKey(1.0f, 0.3f),
                new GradientAlphaKey(0.0f, 1.0f)
          }
         );

        colourOverLifetimeGradient2.SetKeys(
          new GradientColorKey[] {
                new GradientColorKey(Color.magenta, 0.0f),
                new GradientColorKey(Color.blue, 0.2f),
                new GradientColorKey(Color.cyan, 0.3f),
                new GradientColorKey(Color.green, 0.5f),
                new GradientColorKey(Color.yellow, 0.6f),
                new GradientColorKey(Color.red, 0.8f)
          },
          new GradientAlphaKey[] {
                new GradientAlphaKey(0.75f, 0.0f),
                new GradientAlphaKey(0.6f, 0.25f)
          }
        );
        
        ParticleSystem.ColorOverLifetimeModule col = particleSys.colorOverLifetime;
        col.color = new ParticleSystem.MinMaxGradient(colourOverLifetimeGradient1, colourOverLifetimeGradient2);

    }

    /// <summary>
    /// Each gradient holds one flat colour, so each particle lands somewhere between the two twin
    /// colours. Both names must resolve to materials under Materials/Ball/O plus the name, because
    /// their colour is read directly.
    /// </summary>
    private void setupPowerupTwin(BallColour ballColour1, BallColour ballColour2)
    {

        Material matOne = Resources.Load("Materials/Ball/O" + ballColour1.name, typeof(Material)) as Material;
        Material matTwo = Resources.Load("Materials/Ball/O" + ballColour2.name, typeof(Material)) as Material;

        Gradient colourOverLifetimeGradient1 = new Gradient();
        Gradient colourOverLifetimeGradient2 = new Gradient();

        colourOverLifetimeGradient1.SetKeys(
          new GradientColorKey[] {
                new GradientColorKey(matOne.color, 0.6f),
                new GradientColorKey(matOne.color, 1f)
          },
          new GradientAlphaKey[] {
                new GradientAlphaKey(1.0f, 0.3f),
                new GradientAlphaKey(0.0f, 1.0f)
          }
         );

        colourOverLifetimeGradient2.SetKeys(
          new GradientColorKey[] {
                new GradientColorKey(matTwo.color, 0.0f),
                new GradientColorKey(matTwo.color, 0.25f)
          },
          new GradientAlphaKey[] {
                new GradientAlphaKey(0.75f, 0.0f),
                new GradientAlphaKey(0.6f, 0.25f)
          }
        );
        
        ParticleSystem.ColorOverLifetimeModule col = particleSys.colorOverLifetime;
        col.color = new ParticleSystem.MinMaxGradient(colourOverLifetimeGradient1, colourOverLifetimeGradient2);

    }

    /// <summary>
    /// Pairs the ball's own colour with its RGB complement. The first gradient moves from the ball
    /// colour to the complement by 0.25 of the lifetime; the second stays on the ball colour.
    /// </summary>
    private void setupStandard(Material existingMaterial)
    {
        Gradient colourOverLifetimeGradient1 = new Gradient();
        Gradient colourOverLifetimeGradient2 = new Gradient();

        // Each channel is inverted and alpha defaults to 1, so (0.2, 0.6, 1.0) becomes (0.8, 0.4,
        // 0.0).
        Color col = new Color(1.0f - existingMaterial.color.r, 1.0f - existingMaterial.color.g, 1.0f - existingMaterial.color.b);

        colourOverLifetimeGradient1.SetKeys(
          new GradientColorKey[] {
                new GradientColorKey(existingMaterial.color, 0.6f),
                new GradientColorKey(existingMaterial.color, 1f)
          },
          new GradientAlphaKey[] {
                new GradientAlphaKey(1.0f, 0.3f),
                new GradientAlphaKey(0.0f, 1.0f)
          }
         );

        colourOverLifetimeGradient2.SetKeys(
          new GradientColorKey[] {
                new GradientColorKey(existingMaterial.color, 0.0f),
                new GradientColorKey(col, 0.25f)
          },
          new GradientAlphaKey[] {
                new GradientAlphaKey(0.75f, 0.0f),
                new GradientAlphaKey(0.6f, 0.25f)
          }
        );
        
        ParticleSystem.ColorOverLifetimeModule colOvrLf = particleSys.colorOverLifetime;
        // Unlike the other schemes, the gradient holding the complement is passed as the first
        // argument here.
        colOvrLf.color = new ParticleSystem.MinMaxGradient(colourOverLifetimeGradient2, colourOverLifetimeGradient1);

    }

    public void play()
    {
        particleSys.Play();
    }

    public void stop()
    {
        particleSys.Stop();
    }

    /// <summary>
    /// A fixed wait of 1.5 reported through the interface; BombParticle and EarthquakeParticle
    /// report 5.0.
    /// </summary>
    public float getWaitTime()
    {
        return 1.5f;
    }

}
