/*
 * Runs the menu and in-game screens: the scenes and gameState fields set in the Inspector decide
 * what Start shows, and the click handlers swap canvases, change gameState and Time.timeScale, or
 * load scenes. Slow motion shrinks time and the physics step together, and a coroutine puts both
 * back. Every frame, Update copies the saved Volume preference onto the audio sources. In the game
 * scene it also starts and stops the pedalling and brake sounds from the Gas and Brake buttons and
 * the bicycle's state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
    private CycleController cycleController;

    [SerializeField] UiCanvas uiCanvas;
    [SerializeField] StartUiCanvas startUiCanvas;

    public Slider volume;
    public AudioSource peddlingMudic;
    public AudioSource BrakeSound;
    public AudioSource DropSound;

    public AudioSource music;


    public GameStates gameState;
	public Scenes scenes;

    private float vol;

    public float rate;
    private float nextAdd;

    //การ  slow motion
    public float slowDownFactor = 0.05f;            //slow เหลือ 5%
    public float slowDownLength = 2.0f;             

    #region slow motion Function

    public void DoSlowMotion()
    {
        Time.timeScale = slowDownFactor;
        // The physics step shrinks with time, so steps stay 0.02 real seconds apart; at 0.05 it
        // becomes 0.001 game seconds.
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
        StartCoroutine(StopSlowMotion());
    }
    IEnumerator StopSlowMotion()
    {
        // WaitForSeconds counts scaled time, so at factor 0.05 this wait lasts about 3 real
        // seconds. Each call starts its own coroutine, and the first one to finish restores normal
        // time.
        yield return new WaitForSeconds(0.15f);
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        Debug.Log("Stop");
    }
    #endregion


    //ทำการ set ค่า state ของ game เพื่อให้สามารถตรวจสอบได้ว่าเกมอยู่ในสถานะการเล่น game over pause และ continue หรือไม่และเรียกใช้ฟังชั่น อื่นๆเช่น gameover onclick restart onclick resume on
    void Start() {
		// Both checks use the Inspector values, so each scene's GameManager must be set to the
		// matching scene and starting state.
		if (scenes == Scenes.startScene && gameState == GameStates.isStart) {
            OnStartGame();
            // On first launch a volume of 1 is saved, so the slider and the game scene read a
            // defined value.
            if (!PlayerPrefs.HasKey("Volume"))
            {
                volume.value = 1;
                PlayerPrefs.SetFloat("Volume", 1);
            }
            volume.value = PlayerPrefs.GetFloat("Volume");

        }
        if (scenes == Scenes.game && gameState == GameStates.isPlaying) {
            cycleController = GameObject.FindGameObjectWithTag("Bicycle").GetComponent<CycleController>();

            OnIsPlaying();
        }
    }

    void Update()
    {
        SetVolume();
        AudioManagement();
    }
    [System.Serializable]
    public class UiCanvas
    {
        public GameObject inGameCanvas;
        public GameObject pauseGameCanvas;
        public GameObject gameOverCanvas;
        public GameObject afterContinueCanvas;
    }
    [System.Serializable]
    public class StartUiCanvas
    {
        public GameObject startCanvas;
        public GameObject levelCanvas;
        public GameObject SettingPanel;
    }

    #region While menu State

    void OnStartGame() {
        startUiCanvas.startCanvas.SetActive(true);
        startUiCanvas.levelCanvas.SetActive(false);
        startUiCanvas.SettingPanel.SetActive(false);
	}

	#endregion

    #region While game State

    void OnIsPlaying() {
        uiCanvas.inGameCanvas.SetActive(true);
        uiCanvas.gameOverCanvas.SetActive(false);
        uiCanvas.afterContinueCanvas.SetActive(false);
        uiCanvas.pauseGameCanvas.SetActive(false);
    }
    public void GameOver() {
        gameState = GameStates.isGameOver;
        uiCanvas.inGameCanvas.SetActive(false);
        uiCanvas.gameOverCanvas.SetActive(true);
        uiCanvas.afterContinueCanvas.SetActive(false);
        uiCanvas.pauseGameCanvas.SetActive(false);
        DoSlowMotion();
    }
    public void onClickContinue() {
        // Only the time scale is reset here; gameState and the physics step are left as they are.
        Time.timeScale = 1;
        uiCanvas.inGameCanvas.SetActive(false);
        uiCanvas.gameOverCanvas.SetActive(false);
        uiCanvas.afterContinueCanvas.SetActive(true);
        uiCanvas.pauseGameCanvas.SetActive(false);
    }
    public void onClickPause() {
        if (gameState == GameStates.isPlaying) {
            gameState = GameStates.isPause;
            // A zero time scale stops FixedUpdate and scaled waits, so physics and any slow-motion
            // coroutine stay frozen until resume.
            Time.timeScale = 0;
            uiCanvas.inGameCanvas.SetActive(false);
            uiCanvas.gameOverCanvas.SetActive(false);
            uiCanvas.afterContinueCanvas.SetActive(false);
            uiCanvas.pauseGameCanvas.SetActive(true);
        }
    }
    public void onClickResume() {
        if (gameState == GameStates.isPause) {
            gameState = GameStates.isPlaying;
            Time.timeScale = 1;
            uiCanvas.inGameCanvas.SetActive(true);
            uiCanvas.gameOverCanvas.SetActive(false);
            uiCanvas.afterContinueCanvas.SetActive(false);
            uiCanvas.pauseGameCanvas.SetActive(false);
        }
    }
    public void OnClickRestart()
    {
        if (gameState == GameStates.isPause || gameState == GameStates.isGameOver) {
            gameState = GameStates.isPlaying;
            // Time.timeScale and the physics step are global and survive a scene load, and the
            // load ends the slow motion's coroutine, so both are reset before the reload.
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public void onClickHome() {
        if (gameState == GameStates.isPause || gameState == GameStates.isGameOver) {
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
        }
        gameState = GameStates.isStart;
        // The enum value is used as a build index, so the Scenes values must follow the build
        // order.
        SceneManager.LoadScene((int)Scenes.startScene);
    }
    public void onClickStartSceneContinue() {
        startUiCanvas.startCanvas.SetActive(false);
        startUiCanvas.levelCanvas.SetActive(true);
        startUiCanvas.SettingPanel.SetActive(false);
    }
    
    public void OnClickExit() {
        Application.Quit();
    }
    public void OnClickSetting()
    {
        startUiCanvas.startCanvas.SetActive(false);
        startUiCanvas.levelCanvas.SetActive(false);
        startUiCanvas.SettingPanel.SetActive(true);
    }


    public void onClickForestHillButton()
    {
        SceneManager.LoadScene((int)Scenes.game);
    }


    public void SetVolume()
    {
        // In the start scene the slider is the source and is saved every frame; in the game scene
        // the saved value is only read.
        if (scenes == Scenes.startScene)
        {
            PlayerPrefs.SetFloat("Volume", volume.value);
            music.volume = PlayerPrefs.GetFloat("Volume");
        }
        if (scenes == Scenes.game)
        {
            music.volume = PlayerPrefs.GetFloat("Volume");
            BrakeSound.volume = PlayerPrefs.GetFloat("Volume");
            DropSound.volume = PlayerPrefs.GetFloat("Volume");
            peddlingMudic.volume = PlayerPrefs.GetFloat("Volume");
            // Pedalling is capped: a saved volume of 0.8 leaves the other sources at 0.8 but
            // pedalling at 0.3.
            if (peddlingMudic.volume > 0.3f)
            {
                peddlingMudic.volume = 0.3f;
            }
        }
        
    }

    private void AudioManagement()
    {
        if (scenes == Scenes.game)
        {
            // These are true only on the frame the button is pressed or released, so each sound
            // starts or stops once per press.
            if (SimpleInput.GetButtonDown("Gas"))
            {
                peddlingMudic.Play();
                if (BrakeSound.isPlaying)
                {
                    BrakeSound.Stop();

                }
            }
            else if (SimpleInput.GetButtonUp("Gas"))
            {
                peddlingMudic.Stop();
            }

            // The brake sound plays only when the bicycle moves in positive x faster than 5 units
            // per second.
            if (SimpleInput.GetButtonDown("Brake") && cycleController.rb.velocity.x > 5)
            {
                BrakeSound.Play();
                if (peddlingMudic.isPlaying)
                {
                    peddlingMudic.Stop();
                }
            }
            else if (SimpleInput.GetButtonUp("Brake"))
            {
                BrakeSound.Stop();
            }
            // This is checked after the button handling, so game over silences both sounds even if
            // a press started one this frame.
            if (gameState == GameStates.isGameOver)
            {
                peddlingMudic.Stop();
                BrakeSound.Stop();
            }
            // The pedalling sound also stops once the pedalling time reaches its maximum, even
            // while Gas stays held.
            if(cycleController.peddlingTime >= cycleController.maxPeddlingTime)
            {
                peddlingMudic.Stop();
            }
        }
    }

    #endregion

}
