/*
 * Plays this object's particle system on request; shakePanel plays the sound and fires the winning
 * panel's "Shake" trigger.
 */
using UnityEngine;

public class StarAnimator : MonoBehaviour {

	public GameObject winningPanel;
	public int starN0;
	public AudioSource audioSource;

	public void playAnimation() {
        gameObject.GetComponent<ParticleSystem>().Play();
    }

    public void shakePanel()
    {
        audioSource.Play();
        winningPanel.GetComponent<Animator>().SetTrigger("Shake");
    }

}
