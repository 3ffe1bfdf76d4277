/*
 * Shows tutorial pages and a tip over the game. checkAndShowTutorial builds a list of TutorialPage
 * entries from the current level, the player's completed levels and the level's special or powerup
 * ball, then shows the first page. The next and back actions move pageIdx through that list, and
 * close hides it and unpauses. In normal mode, pages describe what the player meets on a level not
 * yet completed, while showAll lists pages for what has already been cleared. The tip is a
 * separate canvas whose confirmation counts prompts in PlayerPrefs, or records a never-again
 * choice as -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TutorialManager : MonoBehaviour
{
  public Canvas tutorialCanvas;
  public Canvas tipCanvas;

	/// <summary>
	/// Index of the page on screen, from 0 to pages.Count - 1; it is reset to 0 each time a new
	/// page list is built.
	/// </summary>
	private int pageIdx;

	private List<TutorialPage> pages;
	
  // UI elements for tutorial
	public Text titleText;
	public Image screenshot;
	public Text infoText;
	
	public Button backButton;

  // UI elements for tip
  public GameObject tipNeverTogglePanel;
  public Toggle tipNeverToggle;
  	
	// Use this for initialization
	void Awake()
	{
		this.tutorialCanvas.enabled = false;
		this.tipCanvas.enabled = false;
	}

  /// <summary>
  /// Nothing is shown in demo mode.
  /// </summary>
  public void checkAndShowTutorial()
  {
    if (!GameController.controller.demoMode) {
      this.checkAndShowTutorial(false);
    }
  }

  /// <summary>
  /// Unlike the single-level check, this is not blocked by demo mode and does not pause the game.
  /// </summary>
  public void checkAndShowAllTutorial()
  {
    this.checkAndShowTutorial(true);
  }

  public void showTip()
  {
    StartCoroutine(this.showTipCoroutine());
  }

  /// <summary>
  /// Waits 0.4 seconds of scaled time before pausing and showing the tip. The never-again toggle is
  /// offered only once the count key exists, so the first showing never has it.
  /// </summary>
  IEnumerator showTipCoroutine()
  {
    yield return new WaitForSeconds(0.4f);
    
    GameController.controller.pause();
      
    // decide if we should show the never prompt again option
    if (PlayerPrefs.HasKey(PlayerPrefKeys.PLAYER_PREFS_UNCHARGE_WARNING_PROMPT_COUNT_KEY)) {
      this.tipNeverTogglePanel.SetActive(true);
    }
    else {
      this.tipNeverTogglePanel.SetActive(false);
    }
      
    this.tipCanvas.enabled = true;
  }

  /// <summary>
  /// Comparing with showAll picks the mode. With showAll false, level 1's three pages are added
  /// only on level 1 and only while it is not completed; with showAll true, they are added on any
  /// level once level 1 is completed. For example, a showAll call after clearing levels 1 and 5 but
  /// not 10 gives Shoot, Score, Swap, Timer and One Colour, plus any ball pages.
  /// </summary>
  public void checkAndShowTutorial(bool showAll)
  {
    Level level = GameController.controller.getLevel();

    this.pages = new List<TutorialPage>();

    if (showAll || level.LevelNumber == 1) {
	    if (GameController.controller.hasCompletedLevel(1) == showAll) {
	    	this.pages.Add(new TutorialPage("Shoot", "touch", "Touch the screen where you want the next ball to go.  Release to shoot the ball."));
	    	this.pages.Add(new TutorialPage("Score", "score", "Get 3 balls in the same colour together to score.  You goal is to clear all the balls."));
	    	this.pages.Add(new TutorialPage("Swap", "swap", "Touch the second upcoming ball to swap."));
	    }
    }

    if (showAll || level.LevelNumber == 5) {
	    if (GameController.controller.hasCompletedLevel(5) == showAll) {
	    	this.pages.Add(new TutorialPage("Timer", "timer", "The yellow line indicates how much time left to finish the game.  The back wall will start pushing all the balls up once time run out."));
	    	this.pages.Add(new TutorialPage("One Colour", "onecolour", "When there is only one colour left, the back wall will push balls up quite quickly."));
	   	}
    }

    if (showAll || level.LevelNumber == 10) {
	    if (GameController.controller.hasCompletedLevel(10) == showAll) {
	    	this.pages.Add(new TutorialPage("Charge", "charge", "Touch the upcoming ball to toggle charge.  Only charged ball can trigger scoring."));
	    	this.pages.Add(new TutorialPage("Chain", "chain", "Use combination of uncharged and charged balls to build long chain.  This gives you higher score, stars and coins."));
	    }
    }

    // A page for a special ball is added when the level uses that ball and its completion state
    // matches the mode, or, with showAll, when the level's allow list names the ball. The pages
    // keep the fixed order Bubble, Clouded, Mine, Meteor Strike.
    if (showAll || level.specialBall != null) {
      if (((level.specialBall != null && GameController.controller.hasCompletedLevel(level.LevelNumber) == showAll && level.specialBall.Equals(BallColour.SpecialBubble)) || (showAll && level.specialAllowList.Contains(BallColour.SpecialBubble)))) {
        this.pages.Add(new TutorialPage("Bubble", "bubble", "Bubble can only be clear by a charged ball."));
      }

      if (((level.specialBall != null && GameController.controller.hasCompletedLevel(level.LevelNumber) == showAll && level.specialBall.Equals(BallColour.SpecialClouded)) || (showAll && level.specialAllowList.Contains(BallColour.SpecialClouded)))) {
        this.pages.Add(new TutorialPage("Clouded", "clouded", "Clouded ball only shows it real colour when touched by a charged ball."));
      }

      if (((level.specialBall != null && GameController.controller.hasCompletedLevel(level.LevelNumber) == showAll && level.specialBall.Equals(BallColour.SpecialMine)) || (showAll && level.specialAllowList.Contains(BallColour.SpecialMine)))) {
        this.pages.Add(new TutorialPage("Mine", "mine", "Mine explodes when adjacent cluster scored.  The longer the chain, the bigger the explosion.  Mine's explosion does not destroy balls around it, but blow them away."));
      }

      if (((level.specialBall != null && GameController.controller.hasCompletedLevel(level.LevelNumber) == showAll && level.specialBall.Equals(BallColour.SpecialEarthQuake)) || (showAll && level.specialAllowList.Contains(BallColour.SpecialEarthQuake)))) {
        this.pages.Add(new TutorialPage("Meteor Strike", "earthquake", "Meteor strike when adjacent cluster scored.  The longer the chain, the bigger the meteor impact."));
      }
    }

    // Powerballs follow the same rule, in the order Twin, Bomb, Rainbow.
    if (showAll || level.powerupBall != null) {
      if (((level.powerupBall != null && GameController.controller.hasCompletedLevel(level.LevelNumber) == showAll && level.powerupBall.Equals(BallColour.PowerupTwin)) || (showAll && level.powerupAllowList.Contains(BallColour.PowerupTwin)))) {
        this.pages.Add(new TutorialPage("Twin", "twin", "The twin powerball works as a wildcard for two colours. It can join two clusters of colour together provide each colour has at least two balls."));
      }

      if (((level.powerupBall != null && GameController.controller.hasCompletedLevel(level.LevelNumber) == showAll && level.powerupBall.Equals(BallColour.PowerupBomb)) || (showAll && level.powerupAllowList.Contains(BallColour.PowerupBomb)))) {
        this.pages.Add(new TutorialPage("Bomb", "bomb", "Bomb explodes when adjacent cluster scored.  The longer the chain, the bigger the explosion.  Bomb's explosion destroy balls around it."));
      }

      if (((level.powerupBall != null && GameController.controller.hasCompletedLevel(level.LevelNumber) == showAll && level.powerupBall.Equals(BallColour.PowerupRainbow)) || (showAll && level.powerupAllowList.Contains(BallColour.PowerupRainbow)))) {
        this.pages.Add(new TutorialPage("Rainbow", "rainbow", "The rainbow powerball works as a wildcard for any colours and can join adjacent clusters of colour together provide each colour has at least two balls."));
      }
    }

    // With no pages, nothing is shown or paused. Only normal mode pauses here, but close unpauses
    // in both modes.
    if (this.pages.Count > 0) {
      this.pageIdx = 0;

      if (!showAll) {
      	GameController.controller.pause();
      }
      	
      this.tutorialCanvas.enabled = true;
	  
	  	this.setupPage(this.pages[this.pageIdx]);
      this.setupButtons();
    }
  }

	private void setupPage(TutorialPage page)
	{
		this.titleText.text = page.title;
		this.infoText.text = page.info;
		
		// The image is loaded from Resources under Materials/Tutorial using the page's imageName.
		// The new sprite reuses the base sprite's rect and pivot, so each screenshot texture must
		// cover that rect.
		Texture2D texture = Resources.Load("Materials/Tutorial/" + page.imageName, typeof(Texture2D)) as Texture2D;
		// The sprite made for the last page is let go; the image's own sprite is kept.
		if (this.screenshot.overrideSprite != this.screenshot.sprite) {
			Destroy(this.screenshot.overrideSprite);
		}
		this.screenshot.overrideSprite = Sprite.Create(texture, this.screenshot.sprite.rect, this.screenshot.sprite.pivot);
	}

	private void setupButtons()
	{
    // Back is disabled only on the first page; there is no state for the next button, because next
    // on the last page closes instead.
    if (this.pages.Count == 1 || this.pageIdx == 0) {
      this.backButton.interactable = false;
			
    }
    else {
	    this.backButton.interactable = true;
    }
	}
	
	/// <summary>
	/// On the last page, next closes the tutorial; otherwise it advances one page and redraws.
	/// </summary>
	public void nextButtonAction()
	{
    // last page
    if (this.pages.Count == 1 || this.pageIdx == this.pages.Count - 1) {
  		this.close();
    }
    else {
      this.pageIdx++;
      this.setupPage(this.pages[this.pageIdx]);
      this.setupButtons();
    }
  }
	
	/// <summary>
	/// The prompt count is set to 1 on the first confirm and rises by one on each later confirm.
	/// Ticking the visible never toggle stores -1 instead. IsActive is false while the toggle's
	/// panel is hidden, so the first confirm can't store -1.
	/// </summary>
	public void confirmTip()
	{
		if (this.tipNeverToggle.IsActive() && tipNeverToggle.isOn) {
      PlayerPrefs.SetInt(PlayerPrefKeys.PLAYER_PREFS_UNCHARGE_WARNING_PROMPT_COUNT_KEY, -1);
		}
		else if (PlayerPrefs.HasKey(PlayerPrefKeys.PLAYER_PREFS_UNCHARGE_WARNING_PROMPT_COUNT_KEY)) {
      PlayerPrefs.SetInt(PlayerPrefKeys.PLAYER_PREFS_UNCHARGE_WARNING_PROMPT_COUNT_KEY, PlayerPrefs.GetInt(PlayerPrefKeys.PLAYER_PREFS_UNCHARGE_WARNING_PROMPT_COUNT_KEY) + 1);
    }
		else {
      PlayerPrefs.SetInt(PlayerPrefKeys.PLAYER_PREFS_UNCHARGE_WARNING_PROMPT_COUNT_KEY, 1);
		}
		
		PlayerPrefs.Save();
      
    this.tipCanvas.enabled = false;
    GameController.controller.unpause();
	}

  public void close()
  {
    this.tutorialCanvas.enabled = false;
    GameController.controller.unpause();
  }

  public void backButtonAction()
  {
    // on the first page, stay where we are
    if (this.pages.Count == 1 || this.pageIdx == 0) {
    }
    else {
      this.pageIdx--;
      this.setupPage(this.pages[this.pageIdx]);
    }
    
    this.setupButtons();
  }
}

/// <summary>
/// Holds one page's title, the image name that setupPage resolves and the body text.
/// </summary>
class TutorialPage
{
  public TutorialPage(string title, string imageName, string info)
  {
    this.title = title;
    this.imageName = imageName;
    this.info = info;
  }

  public string title
  {
     get;
     private set;
  }
  
  public string imageName
  {
     get;
     private set;
  }
  
  public string info
  {
     get;
     private set;
  }
}
