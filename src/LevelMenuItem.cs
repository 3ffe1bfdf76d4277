/*
 * Drives one button in the level-select menu. Awake finds the label, score text, star images and
 * lock image through marker components on child objects. setup then shows the level either
 * unlocked, with its score and up to three stars, or locked, with only the lock image. Unlock
 * state and saved results come from GameController.controller. A click loads the level only if it
 * is unlocked; OnPointerClick and handleClick behave the same.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelMenuItem : MonoBehaviour, IPointerClickHandler
{

    public Level level { get; private set; }

    private Button levelButton;
    private Text levelLabel;

    private GameObject starsPanel;
    private Text score;
    private Image star1Img;
    private Image star2Img;
    private Image star3Img;
    private Image lockImg;

    /// <summary>
    /// Mirrors levelButton.interactable and gates both click handlers.
    /// </summary>
    private bool clickable;

    void Awake()
    {
        this.levelButton = this.gameObject.GetComponent<Button>();
        // Each lookup takes the first child found with that marker, so each marker should sit on
        // exactly one object in the button's hierarchy.
        this.levelLabel = gameObject.GetComponentInChildren<GenericTagG>().gameObject.GetComponent<Text>();

        this.starsPanel = gameObject.GetComponentInChildren<GenericTagA>().gameObject;
        this.score = gameObject.GetComponentInChildren<GenericTagB>().gameObject.GetComponent<Text>();
        this.star1Img = gameObject.GetComponentInChildren<GenericTagC>().gameObject.GetComponent<Image>();
        this.star2Img = gameObject.GetComponentInChildren<GenericTagD>().gameObject.GetComponent<Image>();
        this.star3Img = gameObject.GetComponentInChildren<GenericTagE>().gameObject.GetComponent<Image>();
        this.lockImg = gameObject.GetComponentInChildren<GenericTagF>().gameObject.GetComponent<Image>();
    }

    public void setup(Level level)
    {
        this.level = level;
        this.levelLabel.text = level.LevelNumber.ToString();
        // A level is open if it was completed or lies at most one past the highest level played;
        // with maxPlayedLevel 4, levels up to 5 are open and 6 onward are locked.
        if (GameController.controller.hasCompletedLevel(level.LevelNumber) || level.LevelNumber <= GameController.controller.maxPlayedLevel.getIntValue() + 1)
        {
            this.starsPanel.SetActive(true);
            this.score.gameObject.SetActive(true);
            this.lockImg.gameObject.SetActive(false);

            this.levelButton.interactable = true;
            clickable = true;

            SecureInt score = GameController.controller.getLevelHighScore(level.LevelNumber);
            SecureInt star = GameController.controller.getLevelStars(level.LevelNumber);
            // A level with no saved score shows 0.
            if(score != null){
                this.score.text = score.ToString();
            }else{
                this.score.text = "0";
            }


            // Hiding all three stars first clears stars left by an earlier setup. Then a count of
            // 1 shows the first star, 2 shows the first two, and only exactly 3 shows all three.
            this.star1Img.gameObject.SetActive(false);
            this.star2Img.gameObject.SetActive(false);
            this.star3Img.gameObject.SetActive(false);
            if(star != null){
                if(star.getIntValue() >= 1){
                    this.star1Img.gameObject.SetActive(true);
                }
                if (star.getIntValue() >= 2)
                {
                    this.star2Img.gameObject.SetActive(true);
                }
                if (star.getIntValue()== 3)
                {
                    this.star3Img.gameObject.SetActive(true);
                }
            }

            toggleButtonColour(true, level);

        }
        else
        {
            this.starsPanel.SetActive(false);
            this.score.gameObject.SetActive(false);
            this.lockImg.gameObject.SetActive(true);

            this.levelButton.interactable = false;
            clickable = false;

            toggleButtonColour(false, level);
        }
    }

    /// <summary>
    /// Unlocked levels always get a white lock tint. A locked level turns yellow if it features a
    /// powerup or special ball, or allows a different colour count from lastLevel. A level from the
    /// short Level constructor has itself as lastLevel and no featured balls, so it stays white.
    /// </summary>
    private void toggleButtonColour(bool completed, Level level)
    {
        
        if (completed)
        {
            this.lockImg.color = Color.white;
        }
        else
        {
            if (level.powerupBall != null || level.specialBall != null || level.ColoursAllow != level.lastLevel.ColoursAllow)
            {
                this.lockImg.color = Color.yellow;
            }
            else
            {
                this.lockImg.color = Color.white;
            }
        }
    }

    public void OnPointerClick(PointerEventData data)
    {
        if (clickable)
        {
            GameController.controller.loadLevel(level.LevelNumber);
        }
    }

    public void handleClick(PointerEventData data)
    {
        if (clickable)
        {
            GameController.controller.loadLevel(level.LevelNumber);
        }
    }
}
