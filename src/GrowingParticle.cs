/*
 * Plays a particle effect whose start colour copies a ball material's RGB at full opacity; stop
 * also clears live particles so the effect ends at once.
 */
using UnityEngine;

public class GrowingParticle : MonoBehaviour {

    private ParticleSystem particleSys;

    void Awake()
    {
        this.particleSys = this.GetComponent<ParticleSystem>();
    }

    public void setup(Material existingMaterial)
    {
        this.particleSys.startColor = new Color(existingMaterial.color.r, existingMaterial.color.g, existingMaterial.color.b, 1.0f);
    }

    public void play()
    {
        particleSys.Play();
    }

    public void stop()
    {
        particleSys.Stop();
        particleSys.Clear();
    }
}
