/*
 * Plays and stops the ParticleSystem on the same GameObject for an earthquake effect and reports a
 * fixed wait of 5.0.
 */
using UnityEngine;

public class EarthquakeParticle : MonoBehaviour, IDestroyParticleInterface {

    private ParticleSystem particleSys;

    void Awake()
    {
        this.particleSys = this.GetComponent<ParticleSystem>();
    }

    public void play()
    {
        particleSys.Play();
    }

    public void stop()
    {
        particleSys.Stop();
    }

    public float getWaitTime()
    {
        return 5.0f;
    }

}
