/*
 * A purchase screen for the three powerballs (Twin, Bomb, Rainbow) that pauses the game while it
 * is open. The player raises or lowers a count for each powerball. After each change, updateTotal
 * reprices the basket, refreshes the count and total texts, and enables an add button only if one
 * more of that item still fits the coin balance. okey hands the chosen counts to PowerupManager,
 * charges the total through CoinManager and unpauses. cancel just closes and unpauses, and the
 * counts are reset the next time the menu opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerupMenuManager : MonoBehaviour
{
	public Canvas powerupCanvas;
	
	public GameObject powerup1Panel;
	public GameObject powerup2Panel;
	public GameObject powerup3Panel;
	
	public Text powerupInfoText;
	public Text totalCoinText;
	
	public Button powerup1AddButton;
	public Button powerup2AddButton;
	public Button powerup3AddButton;
	
	public Text powerup1CountText;
	public Text powerup2CountText;
	public Text powerup3CountText;
	
	public GameObject playField;
	
	private PowerupManager	powerupManager;
	
	/// <summary>
	/// Unit prices in coins: Twin 10, Bomb 50, Rainbow 100.
	/// </summary>
	private SecureInt powerup1Cost = new SecureInt(10);
	private SecureInt powerup2Cost = new SecureInt(50);
	private SecureInt powerup3Cost = new SecureInt(100);
	
	/// <summary>
	/// Basket counts for the current visit, replaced with zero by showPowerupMenu.
	/// </summary>
	private SecureInt powerup1Count = new SecureInt(0);
	private SecureInt powerup2Count = new SecureInt(0);
	private SecureInt powerup3Count = new SecureInt(0);

	// Use this for initialization
	void Awake()
	{
		powerupCanvas.enabled = false;
		
		powerupManager = playField.GetComponent<PowerupManager>();
	}

  /// <summary>
  /// A panel is shown only for powerballs that PowerupManager allows. updateTotal runs before the
  /// canvas appears, so the add buttons start in the right state.
  /// </summary>
  public void showPowerupMenu()
  {
    powerupManager.updatePowerupCounts();
  	
  	// reset the controls
  	displayDefaultInfo();
  	
  	powerup1Count = new SecureInt(0);
		powerup2Count = new SecureInt(0);
		powerup3Count = new SecureInt(0);
		
		powerup1Panel.SetActive(PowerupManager.allowPowerup(BallColour.PowerupTwin));
		powerup2Panel.SetActive(PowerupManager.allowPowerup(BallColour.PowerupBomb));
		powerup3Panel.SetActive(PowerupManager.allowPowerup(BallColour.PowerupRainbow));
		
  	updateTotal();
  	
    powerupCanvas.enabled = true;
    GameController.controller.pause();
  }
  
  /// <summary>
  /// The total is the sum of price × count. The affordability check adds one more unit: with 120
  /// coins, 2 Twin and 1 Bomb, the total is 20 + 50 = 70. Twin (80) and Bomb (120, since equal is
  /// allowed) stay enabled, while Rainbow (170) is disabled. The returned total is what okey
  /// charges.
  /// </summary>
  private SecureInt updateTotal()
  {
  	SecureInt total = new SecureInt();
  	
		SecureInt the1Cost = new SecureInt(powerup1Cost);
		SecureInt the2Cost = new SecureInt(powerup2Cost);
		SecureInt the3Cost = new SecureInt(powerup3Cost);
		
		the1Cost.multiple(powerup1Count);
		the2Cost.multiple(powerup2Count);
		the3Cost.multiple(powerup3Count);
		
		powerup1CountText.text = powerup1Count.getIntValue().ToString();
		powerup2CountText.text = powerup2Count.getIntValue().ToString();
		powerup3CountText.text = powerup3Count.getIntValue().ToString();
		
		total.add(the1Cost);
  	total.add(the2Cost);
  	total.add(the3Cost);
  	
  	if (total.getValue() + powerup1Cost.getValue() > GameController.controller.coins.getValue()) {
  		powerup1AddButton.enabled = false;
  	}
  	else {
			powerup1AddButton.enabled = true;
  	}
  	
  	if (total.getValue() + powerup2Cost.getValue() > GameController.controller.coins.getValue()) {
			powerup2AddButton.enabled = false;
  	}
  	else {
			powerup2AddButton.enabled = true;
  	}
  	
  	if (total.getValue() + powerup3Cost.getValue() > GameController.controller.coins.getValue()) {
			powerup3AddButton.enabled = false;
  	}
  	else {
			powerup3AddButton.enabled = true;
  	}
  	
  	totalCoinText.text = total.ToString();
  	
  	return total;
  }
  
	public void powerup1Add()
	{
    displayPowerup1Info();

    // Relies on the enabled state set by the last updateTotal call, so clicking a button that has
    // just become unaffordable adds nothing.
    if (powerup1AddButton.enabled) {
			powerup1Count.addOne();
    }
    
    updateTotal();
	}

  public void powerup1Remove()
  {
  	displayPowerup1Info();
  	
  	// Counts never drop below zero; removing at zero only refreshes the texts.
  	if (powerup1Count.getValue() > 0) {
	  	powerup1Count.add(-1);
  	}
  	
  	updateTotal();
  }

	public void powerup2Add()
	{
		displayPowerup2Info();
		
    if (powerup2AddButton.enabled) {
			powerup2Count.addOne();
    }
    
    updateTotal();
	}

  public void powerup2Remove()
  {
  	displayPowerup2Info();
  	
  	if (powerup2Count.getValue() > 0) {
	  	powerup2Count.add(-1);
  	}
  	
  	updateTotal();
  }

public void powerup3Add()
	{
		displayPowerup3Info();
		
    if (powerup3AddButton.enabled) {
			powerup3Count.addOne();
    }
    
    updateTotal();
	}

  public void powerup3Remove()
  {
  	displayPowerup3Info();
  	
  	if (powerup3Count.getValue() > 0) {
	  	powerup3Count.add(-1);
  	}
  	
  	updateTotal();
  }

  public void cancel()
  {
    powerupCanvas.enabled = false;
    GameController.controller.unpause();
  }

  public void okey()
  {
    // The total is recomputed from the current counts, so the amount passed to
    // CoinManager.transact matches what PowerupManager receives; powerballs with a zero count are
    // skipped.
    powerupCanvas.enabled = false;

		// update the powerup
		SecureInt totalSpent = updateTotal();
		
		if (powerup1Count.getValue() > 0) {
			this.powerupManager.addPowerup(BallColour.PowerupTwin, powerup1Count);
		}

		if (powerup2Count.getValue() > 0) {
			this.powerupManager.addPowerup(BallColour.PowerupBomb, powerup2Count);
		}

		if (powerup3Count.getValue() > 0) {
			this.powerupManager.addPowerup(BallColour.PowerupRainbow, powerup3Count);
		}

    // update the coin
    this.playField.GetComponent<CoinManager>().transact(false, totalSpent);

    AnalyticsHelper.purchasePowerball(totalSpent.getIntValue(), powerup1Count.getIntValue(), powerup2Count.getIntValue(), powerup3Count.getIntValue());
    
    GameController.controller.unpause();
  }

	public void addCoin()
	{
		// Editor-only cheats that grant 999 coins or 100 of one powerball; they do nothing outside
		// the editor.
		if (Application.isEditor) {
	  	this.playField.GetComponent<CoinManager>().transact(true, new SecureInt(999));
		}
	}

	public void addTwinPowerup()
	{
		if (Application.isEditor) {
			this.powerupManager.addPowerup(BallColour.PowerupTwin, new SecureInt(100));
		}
	}

	public void addBombPowerup()
	{
		if (Application.isEditor) {
			this.powerupManager.addPowerup(BallColour.PowerupBomb, new SecureInt(100));
		}
	}

	public void addRainbowPowerup()
	{
		if (Application.isEditor) {
			this.powerupManager.addPowerup(BallColour.PowerupRainbow, new SecureInt(100));
		}
	}

  /// <summary>
  /// Each add or remove click also shows the matching description in the shared info text.
  /// </summary>
  public void displayPowerup1Info()
  {
    this.powerupInfoText.text = "The \"TWIN\" powerball works as a wildcard for two colours.  It can also joins two clusters of colour together.";
  }

  public void displayPowerup2Info()
  {
    this.powerupInfoText.text = "The \"BOMB\" powerball blows up nearby balls when adjacent clusters scored.  The size of the explosion increases with the number of balls scored.";
  }

  public void displayPowerup3Info()
  {
    this.powerupInfoText.text = "The \"RAINBOW\" powerball works as a wildcard for any colour.  I can join adjacent clusters of colour together.";
  }
  
  public void displayDefaultInfo()
  {
  	this.powerupInfoText.text = "Select a powerball to see more info about it.";
  }
}
