using UnityEngine;

/// <summary>
/// Back key handling: closes the top open menu first, and only quits (main menu) or pauses (in
/// game) when no menu took the key.
/// </summary>
public class EscapeKeyManager : MonoBehaviour {

    /// <summary>
    /// Identifier the whether this Escape key manager is managing the main menu or not
    /// </summary>
    public bool isMainMenu;

    /// <summary>
    /// The canvas with the ui element to select level.
    /// </summary>
    public Canvas levelMenuCanvas;

    /// <summary>
    /// The canvas with the ui element to setting options.
    /// </summary>
    public Canvas settingMenuCanvas;

    /// <summary>
    /// <para>
    /// In the main menu, the script is for clicking escape key directly to quit the application.
    /// This transform variable is holding the GameObject transform reference, when the draggable menu is touched, this escape key trick will be turn off.
    /// </para>
    /// <para>
    /// Having the draggable menu to be turn off is important, when it is turned on, it will override the input.mouse behaviour and return many touchIndex = -1 during Move event.
    /// </para>
    /// </summary>
    public GameObject mainMenuUI;

    public Canvas pauseMenuCanvas;
    public Canvas winningMenuCanvas;
    public Canvas gameoverMenuCanvas;
    public Canvas powerupMenuCanvas;

    /// <summary>
    /// cache the game object - to prevent constant lazy init
    /// </summary>
    public GameObject menu;
    public GameObject powerupMenu;

    public Canvas tutoralMenuCanvas;
    public GameObject tutorial;


    /// <summary>
    /// Fires on key release. The checks run in a fixed priority order and at most one menu is
    /// closed per press.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            // we regulate this behaviour to set whether the event has been handled
            // if the escape key is pressed and the backs out from some menu, we will prevent the app from quit
            bool isEventHandled = false;

            // tutorial is read on both screens, so it must be assigned in each scene.
            TutorialManager tutorialMgr = tutorial.GetComponent<TutorialManager>();

            if (isMainMenu) {
                MainMenuController mainMenu = mainMenuUI.GetComponent<MainMenuController>();

                if (levelMenuCanvas.enabled)
                {
                    mainMenu.closeLevelMenu();
                    isEventHandled = true;
                }
                else if (settingMenuCanvas.enabled)
                {
                    mainMenu.closeSettingMenu();
                    isEventHandled = true;
                }
                else if (tutoralMenuCanvas.enabled)
                {
                    tutorialMgr.close();
                    isEventHandled = true;
                }
         
                if (isEventHandled == false)
                {
                    Application.Quit();
                }
            } else {
                MenuManager menu = this.menu.GetComponent<MenuManager>();
                PowerupMenuManager powerupMenu = this.powerupMenu.GetComponent<PowerupMenuManager>();

                if (pauseMenuCanvas.enabled == true) {
                    menu.unpause ();
                    isEventHandled = true;
                } else if (winningMenuCanvas.enabled == true) {
                    menu.navigateToMenu ();
                    isEventHandled = true;
                } else if (gameoverMenuCanvas.enabled == true) {
                    menu.navigateToMenu ();
                    isEventHandled = true;
                }
                else if (powerupMenuCanvas.enabled == true)
                {
                    powerupMenu.cancel();
                    isEventHandled = true;
                }
                else if (tutoralMenuCanvas.enabled == true)
                {
                    tutorialMgr.close();
                    isEventHandled = true;
                }
                
                if (isEventHandled == false) {
                    menu.pause ();
                }
            }
        }
    }
}
