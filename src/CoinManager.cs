using UnityEngine;
using UnityEngine.UI;

public class CoinManager : MonoBehaviour {

	public Text coinsText;

    private SecureInt tempCoinBalance;

    /// <summary>
    /// Reads the balance stored on GameController, not tempCoinBalance.
    /// </summary>
    public void setup() {
        updateCoinsText();
	}

	private void updateCoinsText() {
		coinsText.text = GameController.controller.coins.ToString();
	}

	public void refreshCoinBalance(SecureInt balance)
    {
        // we can't directly set coin text here because it would deadlock when we are in menu updating coin balance as payment processess.
        tempCoinBalance = new SecureInt(balance);
    }

    public void addOneToText()
    {
        // Counts up from the balance given to refreshCoinBalance, which must be called first or
        // tempCoinBalance is null.
        tempCoinBalance.add( 1 );
        coinsText.text = tempCoinBalance.ToString();
    }

	public void transact(bool addition, SecureInt amount) {
        GameController.controller.transact(addition, amount);


        updateCoinsText ();


	}
}
