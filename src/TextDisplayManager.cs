/*
 * Shows floating UI text. displayText takes an object from a pool built in Awake, styles it,
 * places it at the canvas point that matches a world position, kept horizontally inside the
 * canvas, and starts a coroutine that fades it and, if moveSpeed is nonzero, drifts it before
 * handing it back to the pool. displayCountdown calls displayText once per number with staggered
 * delays and groups the results under a new parent. One shared generator randomises each text's
 * wobble and rise.
 */
using UnityEngine;
using UnityEngine.UI; 
using System.Collections;
using System.Collections.Generic; 

public class TextDisplayManager : MonoBehaviour
{
	/*START - INSPECTOR*/
	[Header("Prefabs")]
	public GameObject PrefabText; 

	[Header("Canvas")]
	public Canvas Canvas; 
	/*END - INSPECTOR*/

	private GameObjectPoolManager objPoolMgr; 
	System.Random dice = new System.Random();

	//------METHODS------
	void Awake()
	{
		// The pool is created here, so Awake must run before any display call.
		this.objPoolMgr = this.gameObject.AddComponent<GameObjectPoolManager> (); 
		this.objPoolMgr.setup (this.PrefabText, this.Canvas.transform, 20, 1f);
	}

	//returns the object pool manager
	private GameObjectPoolManager getObjPoolManager()
	{
		return this.objPoolMgr;
	}

	//creates a new text object from a prefab
	private GameObject createText(bool isCountdown)
	{
		return this.getObjPoolManager ().getObj (isCountdown);
	}

	//displayText - displays text on the UI
	public GameObject displayText
	(
		Vector3 position, 
		string displayText, 
		int fontSize, 
		Color colour, 
		float displayDelay, 
		float displayDuration, 
		float fadeDuration, 
		float moveSpeed, 
		bool bubbleEffectOnText, 
		bool displayShadow, 
		bool displayOutline,
		bool isCountdown
	)
	{
		//create the object
		GameObject textObj = this.createText (isCountdown);

		//transform
		textObj.transform.position = position;
		textObj.transform.rotation = Quaternion.identity;

		//set the text
		textObj.SetActive(true);
		Text text = textObj.GetComponent<Text> (); 
		text.text = displayText;
		text.fontSize = fontSize;
		text.color = colour;
		// Forcing layout now updates sizeDelta for the new string before the offscreen check reads
		// it; the prefab needs a ContentSizeFitter, a Shadow and an Outline, or these calls throw.
		text.gameObject.GetComponent<ContentSizeFitter> ().SetLayoutVertical ();
		text.gameObject.GetComponent<ContentSizeFitter> ().SetLayoutHorizontal ();

		//shadow + outline
		Shadow shadow = textObj.GetComponent<Shadow> (); 
		shadow.enabled = displayShadow;
		Outline outline = textObj.GetComponent<Outline> (); 
		outline.enabled = displayOutline;


		//set the new position of the text 
		RectTransform canvasRT = this.Canvas.GetComponent<RectTransform> ();
		Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(position); 
		// Viewport coordinates, which run from 0 to 1 across the view, are scaled to canvas units
		// centred on the canvas middle: on an 800-wide canvas, viewport x 0.75 becomes 0.75*800 -
		// 400 = 200.
		Vector2 WorldObject_ScreenPosition = new Vector2 ( (ViewportPosition.x * canvasRT.sizeDelta.x)-(canvasRT.sizeDelta.x*0.5f), (ViewportPosition.y * canvasRT.sizeDelta.y) - (canvasRT.sizeDelta.y * 0.5f));

		//new position might go offscreen
		if (WorldObject_ScreenPosition.x > 0 &&
			WorldObject_ScreenPosition.x + (text.rectTransform.sizeDelta.x*0.5f) > (canvasRT.sizeDelta.x*0.5f)) {
			// Pulls the text back so its right edge sits 5 units inside the canvas. With a canvas
			// half-width of 400, x of 380 and a text half-width of 50, the edge is at 430, so x
			// becomes 380 - (5 + 30) = 345.
			WorldObject_ScreenPosition.x = WorldObject_ScreenPosition.x - (5f + (WorldObject_ScreenPosition.x+(text.rectTransform.sizeDelta.x*0.5f)) - (canvasRT.sizeDelta.x*0.5f));
		}
		else if (WorldObject_ScreenPosition.x < 0 &&
		         WorldObject_ScreenPosition.x - (text.rectTransform.sizeDelta.x*0.5f) < -(canvasRT.sizeDelta.x*0.5f)) {
			// Mirror case for the left edge: x of -380 becomes -380 + (5 + 30) = -345.
			WorldObject_ScreenPosition.x = WorldObject_ScreenPosition.x + (5f + (-WorldObject_ScreenPosition.x+(text.rectTransform.sizeDelta.x*0.5f))- (canvasRT.sizeDelta.x*0.5f));
		}

		text.rectTransform.anchoredPosition = WorldObject_ScreenPosition;


		//fade the text
		StartCoroutine(startFadingText( text, displayDelay, displayDuration, fadeDuration, moveSpeed,  bubbleEffectOnText));


		return textObj;
	}

	//displayCountdown - displays countdown
	public GameObject displayCountdown
	(
		Vector3 position, 
		int countdown, 
		int fontSize
	)
	{
		GameObject parentObj = new GameObject ("Countdown");
		parentObj.transform.SetParent (this.Canvas.transform);

		for (int i = countdown; i > 0; i--) {

			// A delay of countdown - i staggers the numbers. For a countdown of 3, '3' starts at
			// 0, '2' at 1 and '1' at 2, and each lasts 0.8 + 0.2 = 1, so each number appears as
			// the previous one fades.
			GameObject txtObj = this.displayText (
				position, 
				i.ToString(), 
				fontSize, 
				Color.red, 
				(float)(countdown-i), 
				0.8f, 
				0.2f, 
				0, 
				false, 
				true, 
				true,
				true
			);
			txtObj.transform.SetParent (parentObj.transform, true);
		}

		return parentObj;
	}

	//coroutine to fade out the text
	IEnumerator startFadingText( Text text, float displayDelay, float displayDuration, float fadeDuration, 
		float moveSpeed, bool bubbleEffectOnText)
	{
		text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
		// Dividing by the total time makes t run from 0 to 1 over delay + display + fade of scaled
		// time. If all three are zero, the loop body runs once with the text still invisible, then
		// ends.
		float speed = 1f / (displayDelay + displayDuration + fadeDuration);
		float displayStart = speed * displayDelay;
		// With a delay of 1, a display of 0.8 and a fade of 0.2: speed is 0.5, displayStart is 0.5
		// and fadeStart is 0.9.
		float fadeStart = speed * (displayDelay + displayDuration);
		int randomX = dice.Next (0,2);

		float yDelta = (float)dice.NextDouble ();

		for (float t = 0f; t < 1; t += Time.deltaTime * speed) {

			if (text != null && text.gameObject != null && Time.timeScale > 0) {
				
				float newX = text.rectTransform.position.x; 
				float newY = text.rectTransform.position.y; 

				if (t >= fadeStart) {
					// Alpha falls from 1 at fadeStart to 0 at the end of the fade.
					float a = Mathf.Lerp (1, 0, (t - fadeStart) / (1 - fadeStart));
					text.color = new Color (text.color.r, text.color.g, text.color.b, a);  

					// This is added to the current position every frame, so the rise builds up as
					// t grows.
					if (moveSpeed != 0)
						newY += moveSpeed * t/2; 


				} else if (t >= displayStart) {
					text.color = new Color(text.color.r, text.color.g, text.color.b, 1);
					if (moveSpeed != 0)
						newY = newY + (moveSpeed * t) + yDelta; 
				}



				if (moveSpeed != 0) 
				{
					int segment = (int)Mathf.Floor (t * 10); 
					float xDelta = Time.deltaTime * speed * moveSpeed * 20;

					// The direction flips every tenth of t, and randomX picks which tenths go
					// right; with randomX 0, the first tenth goes right.
					if (segment % 2 != randomX)
						xDelta *= -1;

					newX += xDelta; 
				}



				text.rectTransform.position = new Vector3 (newX, newY, text.rectTransform.position.z) ;
			}

			yield return null;
		}

		if (text != null && text.gameObject != null) {
			// The object goes back to the pool only after the full fade, unless it was destroyed
			// in the meantime.
			this.getObjPoolManager ().returnObj (text.gameObject);
		}
	}


}
