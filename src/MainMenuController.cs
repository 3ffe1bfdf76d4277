/*
 * Runs the main menu's canvases: starting play, a paged level picker, settings, and the GPG
 * sign-in, achievement and leaderboard buttons. The picker builds its 30 item components once, on
 * first open, and each page then fills them with consecutive levels. Paging reads the first item's
 * level, so setupLevelItems must have run before back or next is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour {

	public GameObject levelMenuHorizontalPanelPrefab;
	public GameObject levelMenuItemPrefab;
	public Canvas levelMenuCanvas;
	public GameObject levelMenuPanel;
	public Button levelMenuBackButton;
	public Button levelMenuNextButton;
	public Canvas settingMenuCanvas;

	public GameObject gpgSigninButton;
	public GameObject gpgIconPanel;
	/// <summary>
	/// Matches the 6 rows of 5 items built in createLevelItems.
	/// </summary>
	private static int noOfLevelPerPage = 30;
	private List<LevelMenuItem> levelItems = new List<LevelMenuItem>();

	public void StartGame() {
		GameController.controller.loadNextLevel ();
	}

	public void showLevelMenu() {
		Level currentLevel = GameController.controller.getLevel ();
		// Rounds down to the first level of the page holding the current level: level 45 gives
		// floor(44/30)*30+1 = 31, and level 30 gives 1.
		int levelNumber = (int)(Math.Floor((double)(currentLevel.LevelNumber - 1)/(double)noOfLevelPerPage)*noOfLevelPerPage) + 1;
		if (levelItems.Count == 0) {
			createLevelItems ();
		}
		setupLevelItems (levelNumber);
		levelMenuCanvas.enabled = true;
	}

	/// <summary>
	/// Next stays enabled only when the highest played level plus one reaches the next page's
	/// start: with max played 30 on page 1, 31 &gt;= 31.
	/// </summary>
	private void setupLevelItems(int levelNumber) {
		Level level = LevelManager.calculateLevel (levelNumber);
		foreach (LevelMenuItem item in levelItems) {
			item.setup (level);
			level = LevelManager.calculateNextLevel (level);
		}
		// disable backbutton when level#1 is present
		levelMenuBackButton.interactable = levelNumber != 1;
		// disable nextbutton when the next set of level is not displayed
		levelMenuNextButton.interactable = GameController.controller.maxPlayedLevel.getIntValue() + 1 >= levelNumber + noOfLevelPerPage;
	}

	private void createLevelItems() {
		for (int i = 0; i < 6; i++) {
			GameObject horizontalPanelParent = Instantiate (levelMenuHorizontalPanelPrefab);
			// Passing false keeps the prefab's local layout rather than its world position.
			horizontalPanelParent.transform.SetParent(levelMenuPanel.transform, false);
			for (int j = 0; j < 5; j++) {
				GameObject levelMenuItem = Instantiate (levelMenuItemPrefab);
				levelMenuItem.transform.SetParent (horizontalPanelParent.transform, false);
				levelItems.Add (levelMenuItem.GetComponent<LevelMenuItem> ());
			}
		}
	}

	public void closeLevelMenu() {
		levelMenuCanvas.enabled = false;
	}

	public void backLevelMenu() {
		// return to the previous page of levels
		int levelNumber = levelItems [0].level.LevelNumber;
		if (levelNumber > 1) {
			setupLevelItems (levelNumber - noOfLevelPerPage);
		}
	}

	public void nextLevelMenu() {
		int levelNumber = levelItems [0].level.LevelNumber;
		// No bounds check here; the next button's interactable state guards this.
		setupLevelItems (levelNumber + noOfLevelPerPage);
	}

	public void showSettingMenu() {
		settingMenuCanvas.enabled = true;
	}

	public void closeSettingMenu() {
		settingMenuCanvas.enabled = false;
	}

	public void setupGPG(bool authenticated) {
		gpgIconPanel.SetActive (false);
		gpgSigninButton.SetActive (!authenticated);
	}

	public void handleGPGAchievementClick() {
		GPGSession.getInstance().showAchievement();
	}

	public void handleGPGLeaderboardClick() {
		GPGSession.getInstance().showLeaderboard();
	}

	public void handleGPGSignin() {
		GameController.controller.login (true);
	}

	public void handleGPGSignout() {
		GameController.controller.logout ();
	}
}
