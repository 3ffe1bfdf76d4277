/*
 * Drives a coin-count animation in which updateCounter and updateCounterFinal each count the
 * Animator's "Counter" integer down by one and add one to the CoinManager text. updateText labels
 * the panel with "+" and the "TotalCoin" value, so 5 gives "+5".
 */
using UnityEngine;

public class CoinAnimator : MonoBehaviour {

    public GameObject playField;
    public AudioSource audioSource;

    CoinManager coinManager;

    private static float VOL_LOW_RANGE = 0.1F;
    private static float VOL_HIGH_RANGE = 0.3F;

    void Awake() {
        coinManager = playField.GetComponentInChildren<CoinManager>();
    }

	public void updateCounter() {
        Animator anim = gameObject.GetComponent<Animator>();
        anim.SetInteger("Counter", anim.GetInteger("Counter") - 1);
        coinManager.addOneToText();
	}

	public void updateText() {
        UnityEngine.UI.Text text = gameObject.GetComponentInChildren<UnityEngine.UI.Text>();
        Animator anim = gameObject.GetComponent<Animator>();
        text.text = "+" + anim.GetInteger("TotalCoin");
    }

    public void updateCounterFinal()
    {
        Animator anim = gameObject.GetComponent<Animator>();
        anim.SetInteger("Counter", anim.GetInteger("Counter") - 1);
        coinManager.addOneToText();
    }

    public void playCoinSound()
    {
        // Each play picks a random volume between 0.1 and 0.3.
        audioSource.volume = Random.Range(VOL_LOW_RANGE, VOL_HIGH_RANGE);
        audioSource.Play();
    }

}
