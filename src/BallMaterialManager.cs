/*
 * Stores a ball's main colour and its two secondary colours, and swaps renderer materials to
 * match. setMaterial records the colours and then applies the right look. Regular colours swap
 * slot 0 between a plain and a glowing asset, and these loads are cached per component by resource
 * path. Twin powerups instead recolour two tagged child balls and restart their charging
 * particles.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallMaterialManager : MonoBehaviour
{
    public BallColour mainBallColour { get; private set; }
    public BallColour ballColour1 { get; private set; }
    public BallColour ballColour2 { get; private set; }

    private Dictionary<string, Material> materialCache = new Dictionary<string, Material>();

    public void setMaterial(BallColour mainBallColour, BallColour ballColour1, BallColour ballColour2)
    {
        this.mainBallColour = mainBallColour;
        this.ballColour1 = ballColour1;
        this.ballColour2 = ballColour2;

        // Bomb, rainbow and special colours only store the colours; their look is left as it is.
        if (mainBallColour.powerup)
        {

            if (mainBallColour.Equals(BallColour.PowerupTwin))
            {
                setTwinPowerupMaterial(ballColour1, ballColour2);
            }
            else if (mainBallColour.Equals(BallColour.PowerupBomb))
            {

            }
            else if (mainBallColour.Equals(BallColour.PowerupRainbow))
            {

            }
        }
        else
        {
            if (mainBallColour.special)
            {
            }
            else
            {   
                // For regular colours the non-glowing material is applied straight away.
                glow(false);
            }
        }
    }

    public void glow(bool glowOn)
    {
        // Powerups and specials keep their own materials and never glow.
        if (!mainBallColour.powerup && !mainBallColour.special)
        {
            Renderer myRenderer = gameObject.GetComponentInChildren<Renderer>();
            string name = mainBallColour.name;
            Material[] sharedMaterials = myRenderer.sharedMaterials;

            if (glowOn)
            {
                // For a colour named X, the glowing asset is OGX and the plain one is OX, both
                // under Materials/Ball.
                sharedMaterials[0] = getMaterial("Materials/Ball/OG" + name);
            }
            else
            {
                sharedMaterials[0] = getMaterial("Materials/Ball/O" + name);
            }

            // sharedMaterials returns a copy of the array, so the edited array must be assigned
            // back.
            myRenderer.sharedMaterials = sharedMaterials;
        }
    }

    private Material getMaterial(string path)
    {
        // Each ball has its own cache, so every path is loaded once per ball.
        if (materialCache.ContainsKey(path))
        {
            return materialCache[path];
        }

        Material material = Resources.Load(path, typeof(Material)) as Material;
        materialCache.Add(path, material);
        return material;
    }

    private void setTwinPowerupMaterial(BallColour ballColour1, BallColour ballColour2)
    {
        // Both child objects must be present, one tagged GenericTagA and one tagged GenericTagB;
        // each shows one of the twin's colours.
        GameObject aBall = base.gameObject.GetComponentInChildren<GenericTagA>().gameObject;
        GameObject bBall = base.gameObject.GetComponentInChildren<GenericTagB>().gameObject;

        Renderer rendA = aBall.GetComponentInChildren<Renderer>();
        Renderer rendB = bBall.GetComponentInChildren<Renderer>();

        Material[] matA = rendA.materials;
        Material[] matB = rendB.materials;

        // Slot 0 takes the asset, so the copy made for it is let go.
        Destroy(matA[0]);
        Destroy(matB[0]);
        matA[0] = Resources.Load("Materials/Ball/O" + ballColour1.name, typeof(Material)) as Material;
        matB[0] = Resources.Load("Materials/Ball/O" + ballColour2.name, typeof(Material)) as Material;

        rendA.materials = matA;
        rendB.materials = matB;

        ChargingParticle chargingParticleA = aBall.GetComponentInChildren<ChargingParticle>();
        ChargingParticle chargingParticleB = bBall.GetComponentInChildren<ChargingParticle>();

        chargingParticleA.setup(matA[0]);
        chargingParticleB.setup(matB[0]);
        // Stopping before playing restarts the particles with the newly set material.
        chargingParticleA.stop();
        chargingParticleB.stop();
        chargingParticleA.play();
        chargingParticleB.play();
    }
}
