/*
 * Plays the example's scenes through the same text commands the example reads, then checks what
 * the scripts did to canvases, sounds, time, physics and scores through the stub engine. Every
 * test begins with Example.Start, which resets the shared engine, settings and input and loads the
 * Start scene; most then click into Forest Hill through Play. Each scene load replaces every
 * object, so the helpers look the manager, score and bike up by tag whenever they are read instead
 * of keeping them. Times given to wait are real seconds at 60 frames each, scaled by whatever
 * timeScale the game has set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the scenes that the example builds, through its commands, one test a job of
// ../shared/JOBS.md.
public class GameTests {
    static void Run(params string[] commands) {
        foreach (var command in commands) Example.Run(command);
    }

    static T Find<T>(string tag) where T : class => GameObject.FindGameObjectWithTag(tag).GetComponent<T>();

    /// <summary>
    /// A property, not a stored field, so after a scene load it returns the new scene's manager.
    /// </summary>
    static GameManager Manager => Find<GameManager>("GameManager");

    static ScoreManager Score => Find<ScoreManager>("ScoreManager");

    /// <summary>
    /// The click runs between frames, so Forest Hill is loaded and started at once and the bike
    /// found here belongs to it.
    /// </summary>
    static CycleController Play() {
        Example.Start();
        Run("click onClickForestHillButton");
        return Find<CycleController>("Bicycle");
    }

    // The names of the canvases and panels that are on.
    static string Shown() => string.Join(" ", new[] { "startUiCanvas", "uiCanvas" }
        .Select(name => Example.Field<object>(Manager, name))
        .SelectMany(canvas => canvas.GetType().GetFields().Where(f => f.GetValue(canvas) is GameObject g && g.activeSelf))
        .Select(f => f.Name));

    [Fact]
    public void StartMenuShowsItsCanvasesAndQuits() {
        Example.Start();
        Assert.Equal("startCanvas", Shown());
        Run("click onClickStartSceneContinue");
        Assert.Equal("levelCanvas", Shown());
        Run("click OnClickSetting");
        Assert.Equal("SettingPanel", Shown());
        Assert.False(Application.quitRequested);
        Run("click OnClickExit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void VolumeIsSavedRestoredAndReachesEverySound() {
        Example.Start();
        // A first run, with the settings cleared by Start, is expected to begin at full volume
        // both on the slider and in the saved Volume.
        Assert.Equal((1f, 1f), (Manager.volume.value, PlayerPrefs.GetFloat("Volume")));
        // wait 0.1 is six frames, enough for the scripts' updates to carry the slider into the
        // saved value and the music.
        Run("slider 0.5", "wait 0.1");
        Assert.Equal((0.5f, 0.5f), (PlayerPrefs.GetFloat("Volume"), Manager.music.volume));
        Run("click onClickForestHillButton", "wait 0.1");
        var sounds = Manager;
        // After the load the pedalling sound is expected at 0.3 while the other three take the
        // saved 0.5.
        Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 0.3f },
            new[] { sounds.music.volume, sounds.BrakeSound.volume, sounds.DropSound.volume, sounds.peddlingMudic.volume });
        PlayerPrefs.SetFloat("Volume", 0.2f);
        Run("wait 0.1");
        Assert.Equal(0.2f, sounds.peddlingMudic.volume);
        Run("click onClickHome");
        Assert.Equal(0.2f, Manager.volume.value);
    }

    [Fact]
    public void ScenesLoadRestartFromPauseAndGoHome() {
        var bike = Play();
        Assert.Equal("Forest Hill", SceneManager.GetActiveScene().name);
        Run("wait 0.1", "click onClickPause", "click OnClickRestart");
        // The old bike counts as false because the reload marked it destroyed.
        Assert.False(bike);
        Assert.Equal(("Forest Hill", 1f), (SceneManager.GetActiveScene().name, Time.timeScale));
        Assert.Equal((GameStates.isPlaying, "inGameCanvas"), (Manager.gameState, Shown()));
        // Restart and home from game over, while the slow motion runs, also put time back.
        Run("touch body", "click OnClickRestart");
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        Run("touch body", "click onClickHome");
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        Assert.Equal(("Start", GameStates.isStart), (SceneManager.GetActiveScene().name, Manager.gameState));
        Assert.Equal("startCanvas", Shown());
    }

    [Fact]
    public void RidingDrivesTiltsBrakesAndCapsTheBike() {
        var bike = Play();
        var joints = Example.Field<CycleController.PhysicSetting>(bike, "physicSetting");
        var rider = bike.transform.GetChild(3).GetComponent<Man>();
        Run("axis Horizontal 1", "hold Gas", "wait 1");
        Assert.True(joints.backWheel.useMotor && joints.frontWheel.useMotor);
        Assert.Equal((-1500f, -1500f), (joints.backWheel.motor.motorSpeed, joints.frontWheel.motor.motorSpeed));
        Assert.InRange(bike.rb.velocity.x, 9, 11);
        Assert.Equal((1f, 1f), (bike.anim.GetFloat("Bending"), rider.anim.GetFloat("Flip")));
        Run("axis Vertical 1", "wait 0.5");
        Assert.True(bike.rb.rotation < 0);
        Assert.Equal((1f, 1f), (bike.anim.GetFloat("Forward"), rider.anim.GetFloat("Forward")));
        Run("axis Vertical 0", "wait 1");
        // The speed is expected to level off at the maxSpeed of 15 the example sets.
        Assert.InRange(bike.rb.velocity.magnitude, 15, 15.3);

        Run("release Gas", "axis Horizontal 0", "wait 0.1");
        Assert.False(joints.backWheel.useMotor || joints.frontWheel.useMotor);
        Run("axis Horizontal -1", "wait 1");
        Assert.Equal((RigidbodyConstraints2D.FreezePositionX, 0f), (bike.rb.constraints, bike.rb.velocity.x));
        Run("axis Horizontal 0", "wait 0.1");
        Assert.Equal(RigidbodyConstraints2D.None, bike.rb.constraints);

        bike.rb.velocity = new Vector2(-5, 0);
        Run("wait 0.1");
        Assert.Equal(0, bike.rb.velocity.x);
        bike.rb.velocity = new Vector2(30, 30);
        Run("wait 0.1");
        // Speed (30, 30) has magnitude about 42.4; capped at 15 in the same direction, each part
        // is 15 / √2 ≈ 10.61, hence the range and the equal x and y.
        Assert.InRange(bike.rb.velocity.x, 10.5, 10.7);
        Assert.Equal(bike.rb.velocity.x, bike.rb.velocity.y);
    }

    [Fact]
    public void PedallingTiresDrainsAndFollowsTheHealthBar() {
        var bike = Play();
        var bar = Score.currentHealthBarImage;
        Run("axis Horizontal 0.3", "hold Gas", "wait 1.5");
        // The bar's x scale is peddlingTime over maxPeddlingTime 3, for example 1.45 / 3 ≈ 0.483,
        // checked to 3 decimals, and both bars' alpha take the same fraction.
        Assert.InRange(bike.peddlingTime, 1.4, 1.5);
        Assert.Equal(bike.peddlingTime / 3, bar.rectTransform.localScale.x, 3);
        Assert.Equal((bike.peddlingTime / 3, bike.peddlingTime / 3), (bar.color.a, Score.bgHealthBarImage.color.a));
        Run("wait 2");
        // After 3.5 s of pedalling the time stops at the cap of 3 and move turns false, so the
        // speed is expected to stay as it is.
        Assert.Equal((3f, false), (bike.peddlingTime, bike.move));
        var speed = bike.rb.velocity.x;
        Run("wait 0.5");
        Assert.Equal(speed, bike.rb.velocity.x);
        Run("release Gas", "axis Horizontal 0", "wait 0.25");
        // A quarter second off the pedals is expected to bring peddlingTime down from 3 to about
        // 1.
        Assert.InRange(bike.peddlingTime, 0.8, 1.2);
        Run("axis Horizontal 0.3", "hold Gas", "wait 0.1");
        Assert.True(bike.move);
        Assert.True(bike.rb.velocity.x > speed);
        Run("axis Horizontal -1", "wait 0.5");
        Assert.InRange(bike.peddlingTime, 1, 3);
    }

    [Fact]
    public void ScoreCountsMetersAndSavesOnlyABetterBest() {
        Example.Start();
        PlayerPrefs.SetInt("highScore", 1);
        Run("click onClickForestHillButton");
        var bike = Find<CycleController>("Bicycle");
        var score = Score;
        Assert.Equal("1", score.Scoretext.text);
        bike.transform.position = new Vector3(257.9f, 0, 0);
        Run("wait 0.05");
        Assert.Equal(("25m", "2"), (score.meterLableText.text, score.Scoretext.text));
        // Moving back to 100 before the crash is expected to leave the distance at the furthest
        // 25m.
        bike.transform.position = new Vector3(100, 0, 0);
        Run("wait 0.05", "touch body");
        Assert.Equal(("2", "25m", "2"), (score.HighScoreText.text, score.distanceText.text, score.gameOverScoreText.text));
        Run("click onClickContinue", "click OnClickRestart", "touch body");
        Assert.Equal(("2", "0"), (Score.HighScoreText.text, Score.gameOverScoreText.text));
        Assert.Equal(2, PlayerPrefs.GetInt("highScore"));
    }

    // Lifts one wheel with the body at the angle, rides to x and lands.
    static void Ride(CycleController bike, string lifted, float angle, float x) {
        // The rotation is set before the wheel leaves, and each wait of 0.05 is three frames, so
        // the scripts' updates see each new state before the next step.
        bike.rb.rotation = angle;
        Run("leave " + lifted, "wait 0.05");
        bike.transform.position = new Vector3(x, 0, 0);
        Run("wait 0.05", "touch " + lifted, "wait 0.05");
    }

    [Fact]
    public void SingleWheelRidesAddUpToTheTotals() {
        var bike = Play();
        Run("touch front", "touch back");
        // Lifting the front leaves the back wheel down, so the first two rides cover 40 and 35
        // units on the back wheel and the third 20 on the front; the asserted 7m and 2m match
        // those at ten units a meter with the fraction dropped, so the 20-degree ride to 200 is
        // expected to count for neither.
        Ride(bike, "front", 12, 40);
        Ride(bike, "front", 12, 75);
        Ride(bike, "back", -12, 95);
        Ride(bike, "front", 20, 200);
        Run("touch body");
        Assert.Equal(("7m", "2m"), (Score.ridingOnBackWheelText.text, Score.ridingOnFrontWheelText.text));
    }

    [Fact]
    public void CrashEndsTheRunOnceInSlowMotion() {
        var bike = Play();
        var rider = bike.transform.GetChild(3).GetComponent<Man>();
        Run("axis Horizontal 1", "hold Gas", "wait 1", "touch body");
        Assert.Equal((GameStates.isGameOver, "gameOverCanvas"), (Manager.gameState, Shown()));
        // The crash is expected to put time into slow motion: scale 0.05 and a fixed step of
        // 0.001.
        Assert.Equal((0.05f, 0.001f), (Time.timeScale, Time.fixedDeltaTime));
        Assert.Null(rider.transform.parent);
        Assert.False(rider.anim.enabled);
        Assert.Equal("0m", Score.distanceText.text);
        // At a scale of 0.05 the 2.9 real seconds are only 0.145 game seconds; normal time is
        // expected back between 2.9 and 3.1 real seconds, about 0.15 game seconds.
        Run("wait 2.9");
        Assert.Equal(0.05f, Time.timeScale);
        Assert.True(bike.transform.position.x > rider.transform.position.x + 1);
        Run("wait 0.2");
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        Run("touch body");
        Assert.Equal(1, Time.timeScale);
        Run("click onClickContinue");
        Assert.Equal("afterContinueCanvas", Shown());
    }

    [Fact]
    public void PauseWorksOnlyWhilePlaying() {
        var bike = Play();
        Run("axis Horizontal 1", "hold Gas", "wait 0.5", "click onClickPause");
        Assert.Equal((GameStates.isPause, 0f, "pauseGameCanvas"), (Manager.gameState, Time.timeScale, Shown()));
        var x = bike.transform.position.x;
        // With timeScale 0 every frame's deltaTime is 0, so no fixed step or body step runs and x
        // stays exactly the same.
        Run("wait 0.5");
        Assert.Equal(x, bike.transform.position.x);
        Run("click onClickResume");
        Assert.Equal((GameStates.isPlaying, 1f, "inGameCanvas"), (Manager.gameState, Time.timeScale, Shown()));
        Run("touch body", "click onClickPause");
        Assert.Equal((GameStates.isGameOver, "gameOverCanvas"), (Manager.gameState, Shown()));
    }

    [Fact]
    public void SoundsFollowGasBrakeStaminaAndGameOver() {
        Play();
        var sounds = Manager;
        (bool, bool) Playing() => (sounds.peddlingMudic.isPlaying, sounds.BrakeSound.isPlaying);
        Run("hold Brake", "wait 0.05", "release Brake");
        Assert.Equal((false, false), Playing());
        Run("axis Horizontal 1", "hold Gas", "wait 0.05");
        Assert.Equal((true, false), Playing());
        Run("release Gas", "wait 0.05");
        Assert.Equal((false, false), Playing());
        Run("hold Gas", "wait 1", "hold Brake", "wait 0.05");
        Assert.Equal((false, true), Playing());
        Run("release Brake", "wait 0.05");
        Assert.Equal((false, false), Playing());
        Run("hold Brake", "release Gas", "wait 0.05", "hold Gas", "wait 0.05");
        Assert.Equal((true, false), Playing());
        // Three more seconds use up the pedalling time of 3, so the pedalling sound is expected to
        // stop.
        Run("wait 3");
        Assert.Equal((false, false), Playing());
        Run("release Brake", "wait 0.05", "hold Brake", "wait 0.05");
        Assert.Equal((false, true), Playing());
        Run("touch body", "wait 0.05");
        Assert.Equal((false, false), Playing());
    }

    [Fact]
    public void CameraAndBackgroundFollowTheBike() {
        var bike = Play().transform;
        var camera = Object.FindObjectsOfType<CAmeraController>()[0].transform;
        var background = Object.FindObjectsOfType<bgFollow>()[0].transform;
        Run("wait 1");
        // With the bike still, the camera is expected to move from its start at z -35 to about
        // -30.
        Assert.InRange(camera.position.z, -31, -30);
        Run("axis Horizontal 1", "hold Gas", "wait 2.5");
        // Riding at speed is expected to pull the camera back to about z -39 and keep its x within
        // a few units of the bike.
        Assert.InRange(camera.position.z, -40, -38);
        Assert.InRange(camera.position.x - bike.position.x, -1, 3);
        // The background follows the bike's x only and keeps its own y of 5 and z of 20.
        Assert.Equal((bike.position.x, 5f, 20f), (background.position.x, background.position.y, background.position.z));
        Run("touch body");
        var still = camera.position;
        Run("wait 0.5");
        Assert.Equal(still, camera.position);
    }

    [Fact]
    public void BicycleControllerDrivesItsBackWheelAndCrashes() {
        Play();
        // Added outside a scene load, the new object wakes at once and gets Start on the next
        // frame, so the joints set below are in place before Start runs.
        var bicycle = new GameObject("bicycle").AddComponent<BicycleController>();
        var joints = Example.Field<BicycleController.PhysicSetting>(bicycle, "physicSetting");
        joints.backWheel = new GameObject("backWheel").AddComponent<WheelJoint2D>();
        joints.FrontWheel = new GameObject("frontWheel").AddComponent<WheelJoint2D>();
        joints.rb = bicycle.GetComponent<Rigidbody2D>();
        Example.Field<BicycleController.MovementSetting>(bicycle, "movementSetting").rotatTorqu = 800;
        Run("axis Horizontal 0.5", "wait 0.1");
        Assert.True(joints.backWheel.useMotor);
        Assert.Equal(new JointMotor2D { motorSpeed = -750, maxMotorTorque = 800 }, joints.backWheel.motor);
        Run("axis Horizontal 0", "wait 0.1");
        Assert.False(joints.backWheel.useMotor);

        bicycle.anim.SetFloat("Speed", 2);
        // SendMessage reaches every script on the bicycle object, here with the road's Collider2D
        // as the trigger's other collider.
        bicycle.gameObject.SendMessage("OnTriggerEnter2D", GameObject.FindGameObjectWithTag("Road").GetComponent<Collider2D>());
        Assert.Equal((0.05f, "0m"), (Time.timeScale, Score.distanceText.text));
        Assert.Equal(0, bicycle.anim.GetFloat("Speed"));
        Assert.False(joints.backWheel.enabled || joints.FrontWheel.enabled);
    }

    [Fact]
    public void CharactorControllerFollowsTheAxesEveryFrame() {
        Example.Start();
        var rider = new GameObject("rider").AddComponent<CharactorController>();
        Run("axis Vertical 0.5", "axis Horizontal -1", "wait 0.05");
        Assert.Equal((0.5f, -1f), (rider.anim.GetFloat("Forward"), rider.anim.GetFloat("Bending")));
        Run("axis Vertical 0", "wait 0.05");
        Assert.Equal(0, rider.anim.GetFloat("Forward"));
    }
}
