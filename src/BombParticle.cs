/*
 * Plays one of several tagged child particle systems for a bomb blast, chosen by how many
 * connected balls it destroyed; setup must run before play or stop.
 */
using UnityEngine;

public class BombParticle : MonoBehaviour, IDestroyParticleInterface {

    private ParticleSystem particleSys;

    void Awake()
    {
        
    }

    /// <summary>
    /// Up to 5 balls uses the GenericTagA child, 6 to 10 the GenericTagC child, and more than 10
    /// the GenericTagE child; 7 balls selects GenericTagC.
    /// </summary>
    public void setup(int connectedBallsCount)
    {
        if(connectedBallsCount <= 5){
            this.particleSys = gameObject.GetComponentInChildren<GenericTagA>().gameObject.GetComponent<ParticleSystem>();
        }else if (connectedBallsCount <= 10)
        {
            this.particleSys = gameObject.GetComponentInChildren<GenericTagC>().gameObject.GetComponent<ParticleSystem>();
        }
        else
        {
            this.particleSys = gameObject.GetComponentInChildren<GenericTagE>().gameObject.GetComponent<ParticleSystem>();
        }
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
