/*
 * Particle effect contract: play, stop, and report a float wait time.
 */
using UnityEngine;

public interface IDestroyParticleInterface 
{
	void play ();
	void stop ();
	float getWaitTime (); 
}
