/*
 * Keeps a particle effect moving while the game is paused by stepping it manually in real time
 * whenever the time scale is zero.
 */
using UnityEngine;

public class ParticlePauseScreenAnimator : MonoBehaviour
{
    private float lastTime;

    private ParticleSystem particleSys;

    void Awake()
    {
        this.particleSys = this.GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (this.gameObject.activeInHierarchy)
        {
            if (Time.timeScale == 0)
            {
                // The elapsed time is measured in unscaled real time since the last frame.
                float t = Time.realtimeSinceStartup - lastTime;
                // Advances by the real gap, including child systems and without restarting; a
                // frame 0.016 real seconds long moves the effect on by 0.016.
                particleSys.Simulate(t, true, false);
                lastTime = Time.realtimeSinceStartup;
            }
            else
            {
                particleSys.Play();
                // Recording the time on unpaused frames too stops the first paused frame from
                // simulating all the time since the last pause.
                lastTime = Time.realtimeSinceStartup;
            }
        }
    }
}
