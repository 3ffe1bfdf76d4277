using UnityEngine;
using System.Collections;
using UnityEngine.UI; 

public class LoadingText : MonoBehaviour {

	/// <summary>
	/// Starts at 1, so the first text shown is "loading." rather than "loading".
	/// </summary>
	private int count = 1; 

	//-------GETTERS AND SETTERS------
	private Text text {
		get{ return this.GetComponent<Text>(); }
	}

	//------METHODS------
	void Awake()
	{
	}

	void OnEnable()
	{
		StartCoroutine (animateText ());
	}


	private IEnumerator animateText()
	{
		// Steps through four dot counts every 0.5 s. It starts each time the text is enabled,
		// since disabling it stops the coroutine.
		while (true) {
			
			if (count == 0) {
				this.text.text = "loading";
				this.count += 1; 
			} else if (count == 1) {
				this.text.text = "loading.";
				this.count += 1; 
			} else if (count == 2) {
				this.text.text = "loading..";
				this.count += 1; 
			} else {
				this.text.text = "loading...";
				this.count = 0; 
			}
			yield return new WaitForSeconds (0.5f); 
		}
	}



}
