/*
 * Builds the Main and Game scenes entirely in code. Register applies the project's layers, then
 * registers one builder per scene name; both call Build with a flag. Build creates a fresh set of
 * inactive prefab templates, then a playField root that carries the managers, plus the shooter,
 * wall, cameras, triggers, audio and HUD. The menus and escape handling differ between the two
 * scenes, and the GameController comes last. Small helpers create objects under a parent, add UI
 * components and attach click or value listeners. Component fields are filled in right after each
 * AddComponent so that every object gets its references from here rather than from searching.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The engine's part that Unity's scene files hold: builds the Main and Game scenes and their
/// prefabs in code, with the objects, field values and button wiring the scripts expect.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // The user layers have to be in place before any builder runs, because Build and Ball look
        // up the "Plane" and "Ball" layers by name.
        ProjectSettings.Apply();
        Engine.RegisterScene("Main", () => Build(true));
        Engine.RegisterScene("Game", () => Build(false));
    }

    /// <summary>
    /// Holds the templates MakePrefabs creates, so Build can hand them to BallsManager,
    /// TextDisplayManager and the level menu.
    /// </summary>
    class Prefabs
    {
        public GameObject ball, twin, bomb, rainbow, bubble, cloud, earthquake, mine;
        public GameObject destroy, bombDestroy, bubbleDestroy, earthquakeDestroy, text, levelItem, levelRow;
    }

    /// <summary>
    /// mainScene picks Main (a demo playfield with the main menu) or Game (HUD, pause, result menus
    /// and the shop). Everything else is shared.
    /// </summary>
    static void Build(bool mainScene)
    {
        // The prefabs come first because several managers receive them further down.
        Prefabs prefabs = MakePrefabs();
        GameObject playField = new GameObject("playField");
        // All the managers sit on playField, and that one object is what the menus, the shop, the
        // coin animator and the controller receive.
        LevelManager levelManager = playField.AddComponent<LevelManager>();
        BallsManager ballsManager = playField.AddComponent<BallsManager>();
        ScoreManager scoreManager = playField.AddComponent<ScoreManager>();
        TextDisplayManager textDisplay = playField.AddComponent<TextDisplayManager>();
        AudioManager audio = playField.AddComponent<AudioManager>();
        CoinManager coinManager = playField.AddComponent<CoinManager>();
        PowerupManager powerupManager = playField.AddComponent<PowerupManager>();
        playField.AddComponent<AdMobHelper>();
        QualitySettingManager quality = playField.AddComponent<QualitySettingManager>();

        GameObject balls = Child("Balls", playField);
        GameObject plane = Child("Plane", playField);
        plane.AddComponent<PlaneTag>();
        // The plane is tilted 15 degrees about x; the shooter below gets the same tilt, so both
        // lean the same way.
        plane.transform.rotation = Quaternion.Euler(15, 0, 0);
        // The three-argument Child sets a world position after parenting, so the surface lands at
        // these world coordinates whatever the plane's rotation.
        GameObject surface = Child("PlaneSurface", plane, new Vector3(-0.4f, -0.87f, 4f));
        surface.layer = LayerMask.NameToLayer("Plane");
        surface.AddComponent<BoxCollider>().size = new Vector3(12, 0.1f, 24);

        // the shooter turns; the upcoming balls wait beside it on a base that does not
        GameObject shooterBase = Child("ShooterBase", playField);
        // The shooter and CurrentBallSpawnPoint share one world position, so the current ball sits
        // on the shooter.
        GameObject shooterObj = Child("Shooter", shooterBase, new Vector3(-0.4f, 0.85f, -2.6f));
        shooterObj.transform.rotation = Quaternion.Euler(15, 0, 0);
        ShooterManager shooter = shooterObj.AddComponent<ShooterManager>();
        shooter.ShooterBallSpawnPoint = Child("ShooterBallSpawnPoint", shooterObj);
        // This is local to the shooter, so the spawn point stays 0.7 ahead along the shooter's own
        // tilted z axis as it turns.
        shooter.ShooterBallSpawnPoint.transform.localPosition = new Vector3(0, 0, 0.7f);
        Child("Guideline", shooterObj).AddComponent<ParticleSystem>();
        shooter.CurrentBallSpawnPoint = Child("CurrentBallSpawnPoint", shooterBase, new Vector3(-0.4f, 0.85f, -2.6f));
        // The next, temporary and three powerup points sit in a row at z -3.4 on the non-turning
        // base, from x -1.0 through 0.2, 0.9, 1.6 to 2.3, so they do not move when the shooter
        // aims.
        shooter.NextBallSpawnPoint = Child("NextBallSpawnPoint", shooterBase, new Vector3(0.2f, 0.85f, -3.4f));
        shooter.TempBallSpawnPoint = Child("TempBallSpawnPoint", shooterBase, new Vector3(-1.0f, 0.85f, -3.4f));
        shooter.powerup1BallSpawnPoint = Child("Powerup1BallSpawnPoint", shooterBase, new Vector3(0.9f, 0.85f, -3.4f));
        shooter.powerup2BallSpawnPoint = Child("Powerup2BallSpawnPoint", shooterBase, new Vector3(1.6f, 0.85f, -3.4f));
        shooter.powerup3BallSpawnPoint = Child("Powerup3BallSpawnPoint", shooterBase, new Vector3(2.3f, 0.85f, -3.4f));
        shooter.Plane = plane;

        GameObject smartWallObj = Child("SmartWall", playField);
        SmartWallManager smartWall = smartWallObj.AddComponent<SmartWallManager>();
        smartWall.smartWall = Child("Wall", smartWallObj, new Vector3(-0.4f, -1.06f, 3.985f));
        // The detection box lies 0.7 behind the wall in the wall's own frame, so it follows the
        // wall when it moves.
        GameObject detection = Child("WallDetection", smartWall.smartWall);
        detection.transform.localPosition = new Vector3(0, 0, -0.7f);
        detection.tag = ProjectSettings.BottomWallTag;
        Trigger(detection, new Vector3(9, 4, 1.2f));
        SmartWallDetectionManager wallDetection = detection.AddComponent<SmartWallDetectionManager>();

        Child("Skybox", playField).AddComponent<SkyboxManager>();
        GameObject skyboxCamera = Child("SkyboxCamera", playField);
        skyboxCamera.AddComponent<Camera>();
        skyboxCamera.AddComponent<SkyboxCamera>();
        // The camera at y 11 looks toward (-0.4, -0.5, 1.2), a direction of (0, -11.5, 3.2), so it
        // looks mostly straight down and a little forward over the field.
        GameObject mainCamera = Child("MainCamera", playField, new Vector3(-0.4f, 11f, -2f));
        mainCamera.tag = ProjectSettings.MainCameraTag;
        mainCamera.transform.rotation = Quaternion.LookRotation(new Vector3(-0.4f, -0.5f, 1.2f) - mainCamera.transform.position, Vector3.up);
        mainCamera.AddComponent<Camera>();
        CameraTiltController tilt = mainCamera.AddComponent<CameraTiltController>();
        tilt.tiltAvailable = true;
        GameObject light = Child("MainLight", playField);
        light.AddComponent<Animator>();

        // Show reports the warning area while this child is active.
        GameObject gameOverZone = Child("GameOverZone", playField, new Vector3(-0.4f, 0.5f, -0.7f));
        Trigger(gameOverZone, new Vector3(9, 4, 1.6f));
        GameOverDetectionManager gameOver = gameOverZone.AddComponent<GameOverDetectionManager>();
        gameOver.warningArea = Child("WarningArea", gameOverZone);
        gameOver.warningArea.AddComponent<Renderer>();
        gameOver.warningArea.AddComponent<RenderQueue>().queueValue = 3100;
        // Five Ground triggers box the field in: at the left and right (x -6.5 and 5.7), at the
        // far end (z 17), beneath it (y -4.5) and behind (z -6).
        Ground(playField, new Vector3(-6.5f, 0, 5), new Vector3(3, 12, 34));
        Ground(playField, new Vector3(5.7f, 0, 5), new Vector3(3, 12, 34));
        Ground(playField, new Vector3(0, 0, 17), new Vector3(20, 12, 3));
        Ground(playField, new Vector3(0, -4.5f, 5), new Vector3(20, 2, 34));
        Ground(playField, new Vector3(0, 0, -6), new Vector3(20, 12, 2));

        // Each of the three objects gets its own AudioSource in the next lines, one for music and
        // two for effects.
        GameObject bgm = Child("BGM", playField), sfx = Child("SFX", playField), sfxVary = Child("SFXVary", playField);
        audio.bgmObj = bgm; audio.sfxObj = sfx; audio.sfxVaryPitchObj = sfxVary;
        foreach (GameObject source in new[] { bgm, sfx, sfxVary }) source.AddComponent<AudioSource>();
        SetClips(audio);

        // the level's display: number, score, coins, powerup counts, wall timer, floating texts
        Canvas hud = NewCanvas("HUD", null, !mainScene);
        levelManager.LevelNumberText = NewText("LevelNumber", hud.gameObject, "");
        scoreManager.LevelScoreText = NewText("LevelScore", hud.gameObject, "0");
        coinManager.coinsText = NewText("Coins", hud.gameObject, "0");
        powerupManager.ballCanvasPowerup1CountText = NewText("TwinCount", hud.gameObject, "0");
        powerupManager.ballCanvasPowerup2CountText = NewText("BombCount", hud.gameObject, "0");
        powerupManager.ballCanvasPowerup3CountText = NewText("RainbowCount", hud.gameObject, "0");
        // The shooter gets the same Text objects as the powerup manager, so both write to one set
        // of counters.
        shooter.powerup1BallCountText = powerupManager.ballCanvasPowerup1CountText;
        shooter.powerup2BallCountText = powerupManager.ballCanvasPowerup2CountText;
        shooter.powerup3BallCountText = powerupManager.ballCanvasPowerup3CountText;
        // The wall timer slider runs from 0 to 1.
        wallDetection.timeSlider = NewSlider("TimeSlider", hud.gameObject, 0, 1);
        textDisplay.Canvas = hud;
        textDisplay.PrefabText = prefabs.text;

        levelManager.smartWall = smartWallObj;
        ballsManager.Balls = balls;
        ballsManager.PrefabBall = prefabs.ball;
        ballsManager.PrefabDestroyParticle = prefabs.destroy;
        ballsManager.PrefabBombDestroyParticle = prefabs.bombDestroy;
        ballsManager.PrefabBubbleDestroyParticle = prefabs.bubbleDestroy;
        ballsManager.PrefabEarthquakeDestroyParticle = prefabs.earthquakeDestroy;
        ballsManager.PrefabPowerupTwin = prefabs.twin;
        ballsManager.PrefabPowerupBomb = prefabs.bomb;
        ballsManager.PrefabPowerupRainbow = prefabs.rainbow;
        ballsManager.PrefabSpecialBubble = prefabs.bubble;
        ballsManager.PrefabSpecialCloud = prefabs.cloud;
        ballsManager.PrefabSpecialEarthquake = prefabs.earthquake;
        ballsManager.PrefabSpecialMine = prefabs.mine;

        // One tutorial is shared by the level manager, the shooter and the escape handler in both
        // scenes.
        TutorialManager tutorial = MakeTutorial();
        levelManager.tutorial = tutorial.gameObject;
        shooter.tutorial = tutorial.gameObject;

        GameObject menu;
        Toggle qualityToggle, batteryToggle, tiltToggle;
        EscapeKeyManager escape = new GameObject("EscapeKeyManager").AddComponent<EscapeKeyManager>();
        escape.tutorial = tutorial.gameObject;
        escape.tutoralMenuCanvas = tutorial.tutorialCanvas;
        // This stays null in the Game scene and is handed to the controller as null.
        GameObject mainMenuUI = null;
        if (mainScene)
        {
            menu = new GameObject("Menu");
            // In Main, the settings toggles come from the main menu's settings canvas and already
            // have their listeners attached.
            mainMenuUI = MakeMainMenu(prefabs, quality, tilt, tutorial, out qualityToggle, out batteryToggle, out tiltToggle);
            MainMenuController mainMenu = mainMenuUI.GetComponent<MainMenuController>();
            escape.isMainMenu = true;
            escape.mainMenuUI = mainMenuUI;
            escape.levelMenuCanvas = mainMenu.levelMenuCanvas;
            escape.settingMenuCanvas = mainMenu.settingMenuCanvas;
        }
        else
        {
            // In Game, the pause button sits on the HUD and calls the menu's togglePause.
            MenuManager menuManager = MakeMenus(playField);
            menu = menuManager.gameObject;
            Button pauseButton = NewButton("Pause", hud.gameObject, menuManager.togglePause);
            PowerupMenuManager shop = MakeShop(playField);
            shooter.powerupMenu = shop.gameObject;
            escape.menu = menu;
            escape.powerupMenu = shop.gameObject;
            escape.pauseMenuCanvas = menuManager.pauseCanvas;
            escape.winningMenuCanvas = menuManager.winningCanvas;
            escape.gameoverMenuCanvas = menuManager.gameoverCanvas;
            escape.powerupMenuCanvas = shop.powerupCanvas;
            // These toggles live on a disabled canvas and have no listeners; they exist only so
            // that the quality and tilt components have toggles assigned in this scene as well.
            Canvas settings = NewCanvas("SettingsMenu", null, false);
            qualityToggle = NewToggle("LowQuality", settings.gameObject, null);
            batteryToggle = NewToggle("BatterySaver", settings.gameObject, null);
            tiltToggle = NewToggle("CameraTilt", settings.gameObject, null);
        }
        // menu is either the bare "Menu" object from Main or the Menus object from Game.
        scoreManager.menu = menu;
        gameOver.menu = menu;
        quality.mainLight = light;
        quality.qualitytoggle = qualityToggle;
        quality.saveBatteryToggle = batteryToggle;
        quality.camTiltToggle = tiltToggle;
        tilt.camTiltToggle = tiltToggle;

        // last, so that it comes after the objects it calls into
        GameObject controllerObj = new GameObject("GameController");
        // The loading canvas is a child of the controller object and starts disabled.
        Canvas loading = NewCanvas("LoadingCanvas", controllerObj, false);
        NewText("LoadingText", loading.gameObject, "loading").gameObject.AddComponent<LoadingText>();
        GameController controller = controllerObj.AddComponent<GameController>();
        // The Main scene runs the controller in demo mode.
        controller.demoMode = mainScene;
        controller.playField = playField;
        controller.mainMenuUI = mainMenuUI;
    }

    /// <summary>
    /// Builds the main menu, its level menu and its settings menu. The three settings toggles go
    /// back through out parameters so Build can give them to the quality and tilt components.
    /// </summary>
    static GameObject MakeMainMenu(Prefabs prefabs, QualitySettingManager quality, CameraTiltController tilt, TutorialManager tutorial,
        out Toggle qualityToggle, out Toggle batteryToggle, out Toggle tiltToggle)
    {
        GameObject ui = new GameObject("mainMenuUI");
        MainMenuController mainMenu = ui.AddComponent<MainMenuController>();
        Canvas canvas = NewCanvas("MainMenu", ui, true);
        NewButton("Start", canvas.gameObject, mainMenu.StartGame);
        NewButton("Levels", canvas.gameObject, mainMenu.showLevelMenu);
        NewButton("Settings", canvas.gameObject, mainMenu.showSettingMenu);
        NewButton("Tutorial", canvas.gameObject, tutorial.checkAndShowAllTutorial);
        mainMenu.gpgSigninButton = NewButton("SignIn", canvas.gameObject, mainMenu.handleGPGSignin).gameObject;
        GameObject iconPanel = Child("GPGPanel", canvas.gameObject);
        // The lambda captures iconPanel and flips its active state, so each click on "GPG" shows
        // or hides the sign-out, achievement and leaderboard buttons.
        NewButton("GPG", canvas.gameObject, () => iconPanel.SetActive(!iconPanel.activeSelf));
        NewButton("Achievements", iconPanel, mainMenu.handleGPGAchievementClick);
        NewButton("Leaderboards", iconPanel, mainMenu.handleGPGLeaderboardClick);
        NewButton("SignOut", iconPanel, mainMenu.handleGPGSignout);
        mainMenu.gpgIconPanel = iconPanel;

        // The level and settings canvases start disabled, and the main menu controller opens them
        // through its own methods.
        mainMenu.levelMenuCanvas = NewCanvas("LevelMenu", ui, false);
        mainMenu.levelMenuPanel = Child("LevelPanel", mainMenu.levelMenuCanvas.gameObject);
        mainMenu.levelMenuBackButton = NewButton("LevelsBack", mainMenu.levelMenuCanvas.gameObject, mainMenu.backLevelMenu);
        mainMenu.levelMenuNextButton = NewButton("LevelsNext", mainMenu.levelMenuCanvas.gameObject, mainMenu.nextLevelMenu);
        NewButton("LevelsClose", mainMenu.levelMenuCanvas.gameObject, mainMenu.closeLevelMenu);
        mainMenu.levelMenuHorizontalPanelPrefab = prefabs.levelRow;
        mainMenu.levelMenuItemPrefab = prefabs.levelItem;

        mainMenu.settingMenuCanvas = NewCanvas("SettingsMenu", ui, false);
        GameObject settings = mainMenu.settingMenuCanvas.gameObject;
        AudioMixerControl mixerControl = settings.AddComponent<AudioMixerControl>();
        // The "as" cast gives null instead of throwing if the loaded asset is missing or is not an
        // AudioMixer.
        mixerControl.mixer = Resources.Load("MasterMixer") as AudioMixer;
        mixerControl.sfxSource = settings.AddComponent<AudioSource>();
        mixerControl.clip = new AudioClip { name = "sfx-sample" };
        // Both volume sliders run from -80 to 0, and each one's change listener goes straight to
        // the mixer control's setter.
        mixerControl.sfxSlider = NewSlider("SFXVolume", settings, -80, 0);
        mixerControl.sfxSlider.onValueChanged.AddListener(mixerControl.SetSFXLevel);
        mixerControl.bgmSlider = NewSlider("BGMVolume", settings, -80, 0);
        mixerControl.bgmSlider.onValueChanged.AddListener(mixerControl.SetBGMLevel);
        qualityToggle = NewToggle("LowQuality", settings, quality.updateQualitySetting);
        batteryToggle = NewToggle("BatterySaver", settings, quality.updateSaveBatterySetting);
        tiltToggle = NewToggle("CameraTilt", settings, tilt.SetCameraTilt);
        NewButton("SettingsClose", settings, mainMenu.closeSettingMenu);
        return ui;
    }

    /// <summary>
    /// Builds the winning, game-over and pause canvases under one Menus object. All three are
    /// enabled when created.
    /// </summary>
    static MenuManager MakeMenus(GameObject playField)
    {
        GameObject menus = new GameObject("Menus");
        MenuManager menu = menus.AddComponent<MenuManager>();
        menu.playField = playField;
        menu.winningCanvas = NewCanvas("Winning", menus, true);
        GameObject winning = menu.winningCanvas.gameObject;
        menu.winningPanel = Child("WinningPanel", winning);
        menu.winningPanel.AddComponent<Animator>();
        menu.winningLevelLabel = NewText("WinningLevel", winning, "");
        menu.winningLevelScore = NewText("WinningScore", winning, "");
        menu.winningLevelScore.gameObject.AddComponent<CountingNumberText>();
        menu.winnningLevelBest = NewText("Best", winning, "best");
        // The three stars are inactive until shown; each knows the winning panel and its own
        // number, 1 to 3.
        menu.winningStar1 = Star("Star1", winning, menu.winningPanel, 1);
        menu.winningStar2 = Star("Star2", winning, menu.winningPanel, 2);
        menu.winningStar3 = Star("Star3", winning, menu.winningPanel, 3);
        menu.coinImage = Child("CoinImage", winning);
        menu.coinImage.AddComponent<Animator>();
        NewText("CoinEarned", menu.coinImage, "");
        CoinAnimator coinAnimator = menu.coinImage.AddComponent<CoinAnimator>();
        coinAnimator.playField = playField;
        coinAnimator.audioSource = menu.coinImage.AddComponent<AudioSource>();
        // The leaderboard button is stored as its GameObject, so the menu can show or hide it.
        menu.gpgLeaderboardImage = NewButton("WinningLeaderboard", winning, menu.handleGPGLeaderboardPopup).gameObject;
        NewButton("NextLevel", winning, menu.playNextLevel);
        NewButton("Replay", winning, menu.replayLevel);
        NewButton("MainMenu", winning, menu.navigateToMenu);

        menu.gameoverCanvas = NewCanvas("GameOver", menus, true);
        menu.gameoverLevelLabel = NewText("GameOverLevel", menu.gameoverCanvas.gameObject, "");
        NewButton("Replay", menu.gameoverCanvas.gameObject, menu.replayLevel);
        NewButton("MainMenu", menu.gameoverCanvas.gameObject, menu.navigateToMenu);

        menu.pauseCanvas = NewCanvas("PauseMenu", menus, true);
        menu.pauseLevelLabel = NewText("PauseLevel", menu.pauseCanvas.gameObject, "");
        GameObject particles = Child("PauseParticles", menu.pauseCanvas.gameObject);
        particles.AddComponent<ParticleSystem>();
        particles.AddComponent<ParticlePauseScreenAnimator>();
        NewButton("Resume", menu.pauseCanvas.gameObject, menu.unpause);
        NewButton("MainMenu", menu.pauseCanvas.gameObject, menu.navigateToMenu);
        return menu;
    }

    /// <summary>
    /// Builds one result star, inactive, with an image, animator, particles and sound, plus a
    /// StarAnimator that knows its panel and number.
    /// </summary>
    static GameObject Star(string name, GameObject parent, GameObject panel, int number)
    {
        GameObject star = Ui(name, parent);
        star.AddComponent<Image>();
        star.AddComponent<Animator>();
        star.AddComponent<ParticleSystem>();
        StarAnimator animator = star.AddComponent<StarAnimator>();
        animator.winningPanel = panel;
        animator.starN0 = number;
        animator.audioSource = star.AddComponent<AudioSource>();
        star.SetActive(false);
        return star;
    }

    /// <summary>
    /// Builds the powerup shop canvas, enabled when created, with one panel per powerup and OK and
    /// Cancel buttons.
    /// </summary>
    static PowerupMenuManager MakeShop(GameObject playField)
    {
        GameObject shopObj = new GameObject("PowerupShop");
        PowerupMenuManager shop = shopObj.AddComponent<PowerupMenuManager>();
        shop.playField = playField;
        shop.powerupCanvas = NewCanvas("PowerupShop", shopObj, true);
        GameObject canvas = shop.powerupCanvas.gameObject;
        // ShopPanel writes the count text and add button straight into the shop's fields. For
        // "Twin" it makes TwinPanel with TwinInfo, TwinCount, TwinAdd and TwinRemove, the names
        // the click command uses.
        shop.powerup1Panel = ShopPanel("Twin", canvas, shop.displayPowerup1Info, shop.powerup1Add, shop.powerup1Remove, out shop.powerup1CountText, out shop.powerup1AddButton);
        shop.powerup2Panel = ShopPanel("Bomb", canvas, shop.displayPowerup2Info, shop.powerup2Add, shop.powerup2Remove, out shop.powerup2CountText, out shop.powerup2AddButton);
        shop.powerup3Panel = ShopPanel("Rainbow", canvas, shop.displayPowerup3Info, shop.powerup3Add, shop.powerup3Remove, out shop.powerup3CountText, out shop.powerup3AddButton);
        shop.powerupInfoText = NewText("PowerupInfo", canvas, "");
        shop.totalCoinText = NewText("TotalCost", canvas, "0");
        NewButton("OK", canvas, shop.okey);
        NewButton("Cancel", canvas, shop.cancel);
        return shop;
    }

    // a powerup's panel in the shop: info, count, + and -
    static GameObject ShopPanel(string powerup, GameObject canvas, UnityAction info, UnityAction add, UnityAction remove, out Text count, out Button addButton)
    {
        GameObject panel = Child(powerup + "Panel", canvas);
        NewButton(powerup + "Info", panel, info);
        count = NewText(powerup + "Count", panel, "0");
        addButton = NewButton(powerup + "Add", panel, add);
        NewButton(powerup + "Remove", panel, remove);
        return panel;
    }

    /// <summary>
    /// Builds the tutorial canvas and the tip canvas, both enabled when created, under one
    /// TutorialUI object.
    /// </summary>
    static TutorialManager MakeTutorial()
    {
        GameObject obj = new GameObject("TutorialUI");
        TutorialManager tutorial = obj.AddComponent<TutorialManager>();
        tutorial.tutorialCanvas = NewCanvas("TutorialCanvas", obj, true);
        GameObject canvas = tutorial.tutorialCanvas.gameObject;
        tutorial.titleText = NewText("TutorialTitle", canvas, "");
        tutorial.screenshot = Ui("Screenshot", canvas).AddComponent<Image>();
        // The sprite covers the whole 512 by 512 texture and is pivoted at its centre.
        tutorial.screenshot.sprite = Sprite.Create(new Texture2D(512, 512), new Rect(0, 0, 512, 512), new Vector2(0.5f, 0.5f));
        tutorial.infoText = NewText("TutorialInfo", canvas, "");
        tutorial.backButton = NewButton("TutorialBack", canvas, tutorial.backButtonAction);
        NewButton("TutorialNext", canvas, tutorial.nextButtonAction);
        NewButton("TutorialClose", canvas, tutorial.close);
        tutorial.tipCanvas = NewCanvas("TipCanvas", obj, true);
        NewText("Tip", tutorial.tipCanvas.gameObject, "Charge the ball to score: touch the current ball to toggle charge.");
        tutorial.tipNeverTogglePanel = Child("TipNeverPanel", tutorial.tipCanvas.gameObject);
        tutorial.tipNeverToggle = NewToggle("TipNeverShowAgain", tutorial.tipNeverTogglePanel, null);
        NewButton("TipOK", tutorial.tipCanvas.gameObject, tutorial.confirmTip);
        return tutorial;
    }

    /// <summary>
    /// Deactivating the holder first leaves every template made under it inactive in the hierarchy.
    /// Find, Show and ball counting therefore never see them.
    /// </summary>
    static Prefabs MakePrefabs()
    {
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        Prefabs p = new Prefabs();
        p.ball = Ball("Ball", holder);
        p.twin = Ball("PowerupTwin", holder);
        // The twin powerup has two halves, told apart by GenericTagA and GenericTagB, each with
        // its own renderer and charging particles.
        GameObject twinA = Child("TwinA", p.twin), twinB = Child("TwinB", p.twin);
        twinA.AddComponent<GenericTagA>();
        twinB.AddComponent<GenericTagB>();
        foreach (GameObject half in new[] { twinA, twinB })
        {
            half.AddComponent<Renderer>();
            Particle<ChargingParticle>("Charging", half);
        }
        p.bomb = Ball("PowerupBomb", holder);
        p.rainbow = Ball("PowerupRainbow", holder);
        p.bubble = Ball("SpecialBubble", holder);
        GameObject bubbleSurface = Child("BubbleSurface", p.bubble);
        bubbleSurface.AddComponent<Renderer>();
        // AnimateTiledTexture is looked up by name in the assembly that holds BallManager, because
        // it cannot be named directly here.
        bubbleSurface.AddComponent(typeof(BallManager).Assembly.GetType("AnimateTiledTexture")); // internal to the game's scripts
        p.cloud = Ball("SpecialCloud", holder);
        p.earthquake = Ball("SpecialEarthquake", holder);
        p.mine = Ball("SpecialMine", holder);

        p.destroy = Child("BallDestroy", holder);
        p.destroy.AddComponent<ParticleSystem>();
        p.destroy.AddComponent<BallDestroyParticle>();
        p.bombDestroy = Child("BombDestroy", holder);
        // The bomb effect has three stages with growing trigger radii: 0.75 with bombRadius 1 on
        // the root, then rings of 1.3 with 2 and 1.9 with 3. The small, medium and large blasts
        // beside them carry tags A, C and E, and the rings carry B and D.
        BombBlast(p.bombDestroy, 0.75f, 1);
        p.bombDestroy.AddComponent<BombParticle>();
        Child("BlastSmall", p.bombDestroy).AddComponent<GenericTagA>().gameObject.AddComponent<ParticleSystem>();
        BombBlast(Child("RingMedium", p.bombDestroy), 1.3f, 2).AddComponent<GenericTagB>();
        Child("BlastMedium", p.bombDestroy).AddComponent<GenericTagC>().gameObject.AddComponent<ParticleSystem>();
        BombBlast(Child("RingLarge", p.bombDestroy), 1.9f, 3).AddComponent<GenericTagD>();
        Child("BlastLarge", p.bombDestroy).AddComponent<GenericTagE>().gameObject.AddComponent<ParticleSystem>();
        p.bubbleDestroy = Child("BubbleDestroy", holder);
        p.bubbleDestroy.AddComponent<BubbleParticle>();
        Child("Bubbles", p.bubbleDestroy).AddComponent<ParticleSystem>();
        p.earthquakeDestroy = Child("EarthquakeDestroy", holder);
        p.earthquakeDestroy.AddComponent<SphereCollider>().isTrigger = true;
        p.earthquakeDestroy.AddComponent<ParticleSystem>();
        p.earthquakeDestroy.AddComponent<EarthquakeParticle>();
        p.earthquakeDestroy.AddComponent<EarthquakeManager>();

        p.text = Ui("FloatingText", holder);
        p.text.AddComponent<Text>();
        p.text.AddComponent<ContentSizeFitter>();
        p.text.AddComponent<Shadow>();
        p.text.AddComponent<Outline>();

        p.levelRow = Ui("LevelRow", holder);
        p.levelItem = Ui("LevelItem", holder);
        p.levelItem.AddComponent<Image>();
        // The level item's button plays its click sound through a listener added here. Its parts
        // carry tags: Stars A, HighScore B, Star1 to Star3 C to E, Lock F, LevelLabel G.
        Button itemButton = p.levelItem.AddComponent<Button>();
        GenericClickSound click = p.levelItem.AddComponent<GenericClickSound>();
        click.clip = new AudioClip { name = "level-click" };
        itemButton.onClick.AddListener(click.playSound);
        p.levelItem.AddComponent<LevelMenuItem>();
        GameObject stars = Ui("Stars", p.levelItem);
        stars.AddComponent<GenericTagA>();
        Ui("Star1", stars).AddComponent<GenericTagC>().gameObject.AddComponent<Image>();
        Ui("Star2", stars).AddComponent<GenericTagD>().gameObject.AddComponent<Image>();
        Ui("Star3", stars).AddComponent<GenericTagE>().gameObject.AddComponent<Image>();
        NewText("HighScore", p.levelItem, "").gameObject.AddComponent<GenericTagB>();
        Ui("Lock", p.levelItem).AddComponent<GenericTagF>().gameObject.AddComponent<Image>();
        NewText("LevelLabel", p.levelItem, "").gameObject.AddComponent<GenericTagG>();
        return p;
    }

    /// <summary>
    /// Every ball template gets the Ball tag and layer, a rigidbody, two sphere colliders, its
    /// managers, three particle children and an InnerBall child.
    /// </summary>
    static GameObject Ball(string name, GameObject holder)
    {
        GameObject ball = Child(name, holder);
        ball.tag = ProjectSettings.BallTag;
        ball.layer = LayerMask.NameToLayer("Ball");
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>().radius = 0.28f;
        // The trigger sphere's radius of 0.34 reaches 0.06 beyond the solid collider's 0.28, so
        // overlaps are detected around the ball.
        SphereCollider trigger = ball.AddComponent<SphereCollider>();
        trigger.radius = 0.34f;
        trigger.isTrigger = true;
        ball.AddComponent<Renderer>();
        ball.AddComponent<BallManager>();
        ball.AddComponent<BallMaterialManager>();
        Particle<ChargingParticle>("Charging", ball);
        Particle<GrowingParticle>("Growing", ball);
        Particle<TrailingParticle>("Trailing", ball);
        Child("InnerBall", ball).AddComponent<InnerBall>();
        return ball;
    }

    /// <summary>
    /// Returns the same object, so callers can chain a tag component onto it.
    /// </summary>
    static GameObject BombBlast(GameObject obj, float radius, int bombRadius)
    {
        SphereCollider blast = obj.AddComponent<SphereCollider>();
        blast.radius = radius;
        blast.isTrigger = true;
        obj.AddComponent<BombManager>().bombRadius = bombRadius;
        return obj;
    }

    static void Particle<T>(string name, GameObject parent) where T : Component
    {
        GameObject obj = Child(name, parent);
        obj.AddComponent<ParticleSystem>();
        obj.AddComponent<T>();
    }

    /// <summary>
    /// Each sound field gets its own AudioClip named after the sound it plays.
    /// </summary>
    static void SetClips(AudioManager audio)
    {
        Func<string, AudioClip> clip = name => new AudioClip { name = name };
        audio.bgmList = new[] { clip("bgm-0"), clip("bgm-1"), clip("bgm-2") };
        audio.gameoverBGM = clip("gameover"); audio.winningBGM = clip("winning");
        audio.shootStandardSFX = clip("shoot"); audio.shootPowerupSFX = clip("shoot-powerup"); audio.swapBallSFX = clip("swap");
        audio.chargeOnSFX = clip("charge-on"); audio.chargeOffSFX = clip("charge-off");
        audio.ballCollideLightSFX = clip("collide-light"); audio.ballCollideHeavySFX = clip("collide-heavy");
        audio.powerupCollideLightSFX = clip("powerup-collide-light"); audio.powerupCollideHeavySFX = clip("powerup-collide-heavy");
        audio.ballDestroySFX = clip("destroy"); audio.ballDestroyBombSFX = clip("destroy-by-bomb"); audio.powerupDestroyWildCardSFX = clip("destroy-wildcard");
        audio.specialDestroyBubbleSFX = clip("bubble-pop"); audio.specialDestroyCloudedSFX = clip("cloud-clear");
        audio.specialDestroyEarthquake1SFX = clip("earthquake-1"); audio.specialDestroyEarthquake2SFX = clip("earthquake-2"); audio.specialDestroyEarthquake3SFX = clip("earthquake-3");
        audio.bombDestroySmall1SFX = clip("bomb-small"); audio.bombDestroyMed1SFX = clip("bomb-medium-1"); audio.bombDestroyMed2SFX = clip("bomb-medium-2");
        audio.bombDestroyLarge1SFX = clip("bomb-large-1"); audio.bombDestroyLarge2SFX = clip("bomb-large-2");
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject obj = new GameObject(name);
        // Passing false keeps the local defaults, so the new object sits at its parent's origin
        // with its parent's rotation.
        obj.transform.SetParent(parent.transform, false);
        return obj;
    }

    static GameObject Child(string name, GameObject parent, Vector3 worldPosition)
    {
        GameObject obj = Child(name, parent);
        // Setting the world position after parenting lets Unity compute the local position against
        // the parent's transform.
        obj.transform.position = worldPosition;
        return obj;
    }

    static void Trigger(GameObject obj, Vector3 size)
    {
        BoxCollider box = obj.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
    }

    /// <summary>
    /// Every ground box is a trigger tagged Ground, named "Ground" and placed at a world position
    /// under playField.
    /// </summary>
    static void Ground(GameObject playField, Vector3 position, Vector3 size)
    {
        GameObject ground = Child("Ground", playField, position);
        ground.tag = ProjectSettings.GroundTag;
        Trigger(ground, size);
    }

    static GameObject Ui(string name, GameObject parent)
    {
        // UI objects get a RectTransform and the UI layer; a null parent leaves the object at the
        // scene root, as the HUD and the Game scene's settings canvas are.
        GameObject obj = new GameObject(name, typeof(RectTransform));
        obj.layer = LayerMask.NameToLayer("UI");
        if (parent != null) obj.transform.SetParent(parent.transform, false);
        return obj;
    }

    static Canvas NewCanvas(string name, GameObject parent, bool enabled)
    {
        GameObject obj = Ui(name, parent);
        ((RectTransform)obj.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        Canvas canvas = obj.AddComponent<Canvas>();
        canvas.enabled = enabled;
        return canvas;
    }

    static Text NewText(string name, GameObject parent, string text)
    {
        Text t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Every button gets an Image, the given click listener and its own click sound component.
    /// </summary>
    static Button NewButton(string name, GameObject parent, UnityAction onClick)
    {
        GameObject obj = Ui(name, parent);
        obj.AddComponent<Image>();
        Button button = obj.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        obj.AddComponent<ButtonClickSound>().clip = new AudioClip { name = "click" };
        return button;
    }

    static Toggle NewToggle(string name, GameObject parent, UnityAction<bool> onChange)
    {
        Toggle toggle = Ui(name, parent).AddComponent<Toggle>();
        // A null onChange leaves the toggle without a listener, as for the Game scene's settings
        // and the tip's never-show toggle.
        if (onChange != null) toggle.onValueChanged.AddListener(onChange);
        return toggle;
    }

    static Slider NewSlider(string name, GameObject parent, float min, float max)
    {
        // Only the range is set; the slider keeps its default value.
        Slider slider = Ui(name, parent).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }
}
