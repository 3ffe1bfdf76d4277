using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Animates a Text that counts up from 100 (plus the final number's last two digits) to the final
/// number, one digit column at a time, starting at the hundreds. A number below 100 is shown at once.
/// </summary>
public class CountingNumberText : MonoBehaviour {

	private Text text;
	private long finalNumber;
	private int repeatCount; 


	void Awake()
	{
		this.text = this.gameObject.GetComponent<Text> ();
	}

	//displayNumber - displays a number
	public void displayNumber(SecureInt number)
	{
		this.finalNumber = number.getValue();
		this.StartCoroutine (startCountingDisplay ());
	}

	//coroutine
	private IEnumerator startCountingDisplay()
	{
		// The hundreds column steps 1 to 9 and wraps from 9 back to 1. For example, with a final
		// number of 500 the text shows 200, 300, 400, 500 and stops.
		long displayedNumber = this.finalNumber < 100 ? this.finalNumber : 100 + this.finalNumber % 100; 
		int digit = 3; 
		this.text.text = displayedNumber.ToString ();


		while(displayedNumber != this.finalNumber)
		{
			//increment number
			if ((digit < 8 && repeatCount < 2) || (digit > 8 && repeatCount < 3))
			{
				string charStr = findDigit (displayedNumber, digit);

				if (charStr.Equals ("9")) {
					if (digit == 1) {
						displayedNumber -= 9;
					} else {
						displayedNumber -= 8 * (long)System.Math.Pow (10d, digit - 1);
					}
					repeatCount++;
				} else {
					if (digit == 1) {
						displayedNumber += 1;
					} else {
						displayedNumber += (long)System.Math.Pow (10d, digit - 1);
					}
				}
			}

			//quick count
			else if(checkDigitMatch ( finalNumber, displayedNumber, digit )){
				// Once this column matches the final number, one is added to the next higher
				// column and the wrap count starts over.
				displayedNumber += (long)System.Math.Pow (10d, digit);
				digit += 1; 
				repeatCount = 0; 
			}
			else {
				if (digit == 1) {
					displayedNumber += 1;
				} else {
					displayedNumber += (long)System.Math.Pow (10d, digit - 1);
				}
			}


			string ans = displayedNumber.ToString ();
			// Above 999,999 the number is shortened with an M, B or T suffix. For example,
			// 2,500,000 shows as "2.5M".
			if (displayedNumber > 999999999999) {
				ans = System.Math.Round((displayedNumber/999999995904d), 2) + "T";
			}else if (displayedNumber > 999999999) {
				ans = System.Math.Round((displayedNumber/1000000000d), 2) + "B";
			}else if (displayedNumber > 999999) {
				ans = System.Math.Round((displayedNumber/1000000d), 1) + "M";
			}

			this.text.text = ans;
			yield return new WaitForEndOfFrame ();

		}
	}

	//checkDigitMatch - check the given digit of a number with another number
	//i.e. 12345, 12389  the 3rd digit of both numbers match
	private bool checkDigitMatch(long numberA, long numberB, int nth)
	{
		string a = findDigit (numberA, nth);
		string b = findDigit (numberB, nth);

		return a.Equals (b);
	}

	//find the digit nth from the right
	private string findDigit(long number, int nth)
	{
		string a = number.ToString ();
		// nth counts from the right, with 1 as the units digit. For example, nth 3 of 12345 is
		// "3".
		string b = a.Substring (a.Length - nth, 1);

		return b;
	}
}
