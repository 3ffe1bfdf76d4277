/*
 * Drives the in-game overlays: the win, game-over and pause canvases, which are all hidden on
 * Awake and shown by the handlers below. completedLevel and gameover first report the result to
 * GameController, then clear the shooter's upcoming balls, ask AdMobHelper for an interstitial and
 * log analytics. The win path ends in showWinningMenu, which animates score, coins and stars.
 * Pause and unpause toggle both the canvas and GameController's paused state, and the navigation
 * handlers pass scene changes to GameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
	public Canvas winningCanvas;
	public GameObject winningPanel;
	public Text winningLevelScore;
	public Text winningLevelLabel;
	public Text winnningLevelBest;
	
	public Canvas gameoverCanvas;	
	public Text gameoverLevelLabel;
	
	public Canvas pauseCanvas;
	public Text pauseLevelLabel;
	
  public GameObject winningStar1;
	public GameObject winningStar2;
	public GameObject winningStar3;

	public GameObject playField;
	
	public GameObject coinImage;
	public GameObject gpgLeaderboardImage;
	
	// Use this for initialization
	void Awake()
	{
		winningCanvas.enabled = false;
		gameoverCanvas.enabled = false;
		pauseCanvas.enabled = false;
	}
	
  /// <summary>
  /// Coins earned are the first-tier chain count plus three times the second-tier count: 4
  /// first-tier and 2 second-tier chains give 4 + 2×3 = 10. GameController.completedLevel runs
  /// before the menu is drawn because it fills isBestScore, which decides whether the best-score
  /// label shows.
  /// </summary>
  public void completedLevel(SecureInt levelTotal, int stars, SecureInt firstTierChainCount, SecureInt secondTierChainCount, SecureInt longestChain, float pace, int playedDuration)
  {
     bool isBestScore;
     
     SecureInt coinEarned = new SecureInt(firstTierChainCount);
		 SecureInt secondTierChainValue = new SecureInt(secondTierChainCount);
			
		 secondTierChainValue.multiple(3);
		 coinEarned.add(secondTierChainValue);
			
     GameController.controller.completedLevel(levelTotal, stars, coinEarned, longestChain, pace, playedDuration, out isBestScore);

     ShooterManager sm = playField.GetComponentInChildren<ShooterManager>();
     sm.clearUpComingBall();

     playField.GetComponent<AdMobHelper>().checkAndShowInterstitialAd();
     
     Level level = GameController.controller.getLevel();

     AnalyticsHelper.completedLevel(level, coinEarned.getIntValue(), stars, playedDuration);

     showWinningMenu(level, levelTotal, stars, coinEarned, isBestScore);
  }
	
	/// <summary>
	/// The ball-jump effect, ad and audio run after the game-over canvas is enabled. The play
	/// duration sent to analytics is read from GameController only after gameover() has been
	/// reported to it.
	/// </summary>
	public void gameover()
	{
		GameController.controller.gameover();
		
		Level level = GameController.controller.getLevel();
		
		gameoverCanvas.enabled = true;
		
		BallsManager bm = playField.GetComponent<BallsManager>();
		bm.makeAllActiveBallJump();
		
		ShooterManager sm = playField.GetComponentInChildren<ShooterManager>();
		sm.clearUpComingBall();
		
		playField.GetComponent<AdMobHelper>().checkAndShowInterstitialAd();

		playField.GetComponent<AudioManager>().gameover();

		gameoverLevelLabel.text = "Level " + level.LevelNumber;
		
		AnalyticsHelper.gameover(level, GameController.controller.calculatePlayDuration());
	}
	
	/// <summary>
	/// Stars are only switched on here, never off, so a second call would leave earlier stars
	/// visible; the replay methods hide all three first. Star 1 shows for 1 or more stars, star 2
	/// for 2 or more, and star 3 only for exactly 3, so 2 stars fades in the first two.
	/// </summary>
	private void showWinningMenu(Level level, SecureInt levelTotal, int stars, SecureInt coinEarned, bool isBestScore)
	{
		winningCanvas.enabled = true;
			
		playField.GetComponent<AudioManager>().winning();
			
		if (isBestScore) {
			this.winnningLevelBest.enabled = true;
		}
		else {
			this.winnningLevelBest.enabled = false;
		}
			
		gpgLeaderboardImage.SetActive(false);

		winningLevelLabel.text = "Level " + level.LevelNumber;			
		
		winningLevelScore.GetComponent<CountingNumberText>().displayNumber(levelTotal);
			
		showEarnedCoin(coinEarned);
			
		if (stars >= 1) {
      this.winningStar1.SetActive(true);
      this.winningStar1.GetComponent<Animator>().SetTrigger("FadeIn");
		}
			
		if (stars >= 2) {
			this.winningStar2.SetActive(true);
			this.winningStar2.GetComponent<Animator>().SetTrigger("FadeIn");
		}
			
		if (stars == 3) {
			this.winningStar3.SetActive(true);
			this.winningStar3.GetComponent<Animator>().SetTrigger("FadeIn");
		}		
	}
	
	private void showEarnedCoin(SecureInt coinEarned)
	{
		// Nothing is animated for zero coins. Otherwise the balance shown is the controller's coin
		// total minus this level's earnings, for example 110 - 10 = 100. The coin animator then
		// receives the earned amount through its Counter and TotalCoin parameters.
		if (!coinEarned.isZero()) {
			SecureInt displayCoin = new SecureInt(GameController.controller.coins);
			displayCoin.add(-coinEarned.getValue());
			
      this.playField.GetComponent<CoinManager>().refreshCoinBalance(displayCoin);
				
			Animator animator = this.coinImage.GetComponent<Animator>();
				
			animator.SetInteger("Counter", coinEarned.getIntValue());
			animator.SetInteger("TotalCoin", coinEarned.getIntValue());
			animator.SetTrigger("AddCoin");
		}
	}

  public void replayStar1Animation()
  {
    // An editor-only preview of the win screen with fixed sample values; the stars are hidden
    // first so their FadeIn triggers play again.
    if (Application.isEditor) {
      this.winningStar1.SetActive(false);
      this.winningStar2.SetActive(false);
      this.winningStar3.SetActive(false);

      Level level = GameController.controller.getLevel();

      this.showWinningMenu(level, new SecureInt(12323410987654300L), 1, new SecureInt(9), true);
    }
  }
	
  public void replayStar2Animation()
  {
    if (Application.isEditor) {
      this.winningStar1.SetActive(false);
      this.winningStar2.SetActive(false);
      this.winningStar3.SetActive(false);

      Level level = GameController.controller.getLevel();

      this.showWinningMenu(level, new SecureInt(10987654300L), 2, new SecureInt(12), false);
    }
  }
	
  public void replayStar3Animation()
  {
    if (Application.isEditor) {
      this.winningStar1.SetActive(false);
      this.winningStar2.SetActive(false);
      this.winningStar3.SetActive(false);

      Level level = GameController.controller.getLevel();

      this.showWinningMenu(level, new SecureInt(23410987654300L), 3, new SecureInt(49), false);
    }
  }
	
	public void navigateToMenu()
	{
		// PlayerPrefs.Save writes the stored preferences after the scene change has been
		// requested.
		GameController.controller.loadMain();
		PlayerPrefs.Save();
	}
	
	public void replayLevel()
	{
		GameController.controller.reloadLevel();
		PlayerPrefs.Save();
	}
	
	public void playNextLevel()
	{
		GameController.controller.loadNextLevel();
	}
	
	public void unpause()
	{
		pauseCanvas.enabled = false;
		PlayerPrefs.Save();
		GameController.controller.unpause();
	}

	public void togglePause()
	{
		// While the game-over or win screen is up, pause requests are ignored, so those screens
		// can't be covered by the pause canvas or unpaused.
		if (gameoverCanvas.enabled || winningCanvas.enabled) {
			// ignore action	
		}
		else if (pauseCanvas.enabled) {
			this.unpause();
		}
		else {
			this.pause();
		}
	}
			
	public void pause()
	{
		Level level = GameController.controller.getLevel();
			
		pauseCanvas.enabled = true;
			
		pauseLevelLabel.text = "Level " + level.LevelNumber;	
			
		GameController.controller.pause();
	}

  public void handleGPGLeaderboardPopup()
  {
  	GPGSession session = GPGSession.getInstance();
  	
    session.showLeaderboard();
  }

}
