/*
 * Tracks how far the Bicycle-tagged object has travelled, turns that into a score, and shows the
 * score, distance, single-wheel rides and a stamina bar on UI elements. Awake finds the Bicycle
 * and makes sure a stored high score exists, and Start records the starting x. Each frame until
 * GameOver, the furthest whole tens of units reached become meters, and score is meters divided by
 * ten. GameOver freezes these counters, saves a higher score to PlayerPrefs and fills the
 * end-screen texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    public Text meterLableText;
    public Text Scoretext;
    public Text HighScoreText;
    public Text distanceText;
    public Text gameOverScoreText;
    public Text ridingOnFrontWheelText;
    public Text ridingOnBackWheelText;

    public Image currentHealthBarImage;
    public Image bgHealthBarImage;


    private float startPoint;
    private int meters;
    private int score;
    private int highScore;
    private int currentMeter;

    private Transform bicycle;

    private bool gameOver;

    // Use this for initialization
    void Awake()
    {
        if (!PlayerPrefs.HasKey("highScore"))
        {
            PlayerPrefs.SetInt("highScore", 0);
        }
        if (!bicycle)
        {
            bicycle = GameObject.FindGameObjectWithTag("Bicycle").transform;
        }
        
    }
    void Start()
    {
        OnStartGame();
    }

    void Update()
    {
        if (!gameOver)
        {   
            // The cast truncates before the division. For example, x 125.7 from a start of 0 gives
            // 125 / 10 = 12 m and a score of 1. Moving backward never lowers meters.
            currentMeter = (int)(bicycle.position.x - startPoint) / 10;
            if (currentMeter >= meters)
            {
                meters = currentMeter;
            }
            score = meters/10;
            if (meters >= 0.0f)
            {
                meterLableText.text = meters + "m";
                Scoretext.text = score.ToString();
            }
        }
        
        
    }

    void OnStartGame() {
        meters = 0;
        startPoint = bicycle.position.x;
        meterLableText.text = meters + "m";
        highScore = PlayerPrefs.GetInt("highScore");
        // The score text shows the high score only until the first Update overwrites it with the
        // current score.
        Scoretext.text = highScore.ToString();

    }

    public void RidingOnSingleWheel(int frontWheelAmount, int backWheelAmount) {
        ridingOnFrontWheelText.text = frontWheelAmount + "m"; 
        ridingOnBackWheelText.text = backWheelAmount + "m"; 
    }
    public void GameOver()
    {
        gameOver = true;
        // Only a strictly higher score replaces the stored one.
        if (score > highScore)
        {
            PlayerPrefs.SetInt("highScore", score);
            highScore = PlayerPrefs.GetInt("highScore");
        }
        HighScoreText.text = highScore.ToString();
        distanceText.text = meters + "m"; 
        gameOverScoreText.text = score.ToString();
    }

    public void UpdateHelthBar(float hitPoint, float maxHitPoint) {
        // For example, 3 of 6 gives 0.5, which makes the bar half width and both images half
        // opaque. Values outside 0 to 1 pass through unclamped.
        float value = hitPoint / maxHitPoint;
        currentHealthBarImage.rectTransform.localScale = new Vector3(value, 1, 1);
        Color currentcolor = currentHealthBarImage.color;
        currentcolor.a = value;
        Color bgcolor = bgHealthBarImage.color;
        bgcolor.a = value;
        currentHealthBarImage.color = currentcolor;
        bgHealthBarImage.color = bgcolor;
    }
}
