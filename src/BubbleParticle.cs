/*
 * Wraps a bubble particle effect; setup finds the first ParticleSystem on this object or its
 * children and must run before play or stop.
 */
using UnityEngine;

public class BubbleParticle : MonoBehaviour, IDestroyParticleInterface {

    private ParticleSystem particleSys;

    void Awake()
    {
        
    }
    
    public void setup()
    {
        this.particleSys = this.GetComponentInChildren<ParticleSystem>();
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
        return 1.5f;
    }
}
