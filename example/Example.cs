// The start: plays the engine's part for the scripts in src/. It builds the two scenes in code, as
// their scene files would hold them, then reads commands from standard input (see README.md): it
// feeds input, clicks buttons, sends the road's contacts, runs frames and prints the screen.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Example {
    static void Main() {
        Start();
        // Reading stops at the end of input or once a command has asked to quit; quitRequested is
        // tested before the next ReadLine, so no line after such a command is read.
        for (string line; !Application.quitRequested && (line = Console.ReadLine()) != null;) Run(line);
        if (Application.quitRequested) Console.WriteLine("The game asked to quit.");
    }

    /// <summary>
    /// Reset comes first because it also empties the scene list; the two AddScene calls then give
    /// Start build index 0 and Forest Hill index 1. LoadScene(0) runs between frames, so the Start
    /// scene is built, woken and started before this returns.
    /// </summary>
    public static void Start() {
        Engine.Reset();
        Engine.AddScene("Start", BuildStartScene);
        Engine.AddScene("Forest Hill", BuildGameScene);
        SceneManager.LoadScene(0);
    }

    // Reads a private [SerializeField] field, to set inspector values on it.
    public static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

    /// <summary>
    /// Each component gets its own new GameObject, named and tagged, so that commands and scripts
    /// searching by tag can find it.
    /// </summary>
    static T Add<T>(string name, string tag = "Untagged") where T : Component, new() =>
        new GameObject(name) { tag = tag }.AddComponent<T>();

    /// <summary>
    /// The parent is set while the child still sits at the origin, then position is set in world
    /// terms, so x and y are world coordinates. Children keep the order they were added in:
    /// frontWheel 0, backWheel 1, frame 2, rider 3, which Part and the tests index by.
    /// </summary>
    static GameObject Child(Component parent, string name, float x, float y) {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.position = new Vector3(x, y, 0);
        return child;
    }

    static GameManager AddGameManager(Scenes scene, GameStates state) {
        var gameManager = Add<GameManager>("GameManager", "GameManager");
        gameManager.scenes = scene;
        gameManager.gameState = state;
        gameManager.music = Add<AudioSource>("music");
        return gameManager;
    }

    static void BuildStartScene() {
        var gameManager = AddGameManager(Scenes.startScene, GameStates.isStart);
        // Field hands back the object that AddComponent put in the private startUiCanvas field, so
        // setting its members fills the manager's own canvas references; the same holds for
        // uiCanvas below.
        var canvas = Field<GameManager.StartUiCanvas>(gameManager, "startUiCanvas");
        canvas.startCanvas = new GameObject("startCanvas");
        canvas.levelCanvas = new GameObject("levelCanvas");
        canvas.SettingPanel = new GameObject("SettingPanel");
        // Only the Start scene gets a volume slider; in the game scene volume stays null, which
        // the slider command and Show check.
        gameManager.volume = Add<Slider>("volume");
    }

    static void BuildGameScene() {
        var gameManager = AddGameManager(Scenes.game, GameStates.isPlaying);
        var canvas = Field<GameManager.UiCanvas>(gameManager, "uiCanvas");
        canvas.inGameCanvas = new GameObject("inGameCanvas");
        canvas.pauseGameCanvas = new GameObject("pauseGameCanvas");
        canvas.gameOverCanvas = new GameObject("gameOverCanvas");
        canvas.afterContinueCanvas = new GameObject("afterContinueCanvas");
        gameManager.peddlingMudic = Add<AudioSource>("peddlingMudic");
        gameManager.BrakeSound = Add<AudioSource>("BrakeSound");
        gameManager.DropSound = Add<AudioSource>("DropSound");

        var bike = Add<CycleController>("Bicycle", "Bicycle");
        var joints = Field<CycleController.PhysicSetting>(bike, "physicSetting");
        var frontWheel = Child(bike, "frontWheel", 1, 0);
        frontWheel.AddComponent<FrontWheel>();
        joints.frontWheel = frontWheel.AddComponent<WheelJoint2D>();
        var backWheel = Child(bike, "backWheel", -1, 0);
        backWheel.AddComponent<BackWheel>();
        joints.backWheel = backWheel.AddComponent<WheelJoint2D>();
        Child(bike, "frame", 0, 0.5f);
        Child(bike, "rider", 0, 1.5f).AddComponent<Man>();
        var movement = Field<CycleController.MovementSetting>(bike, "movementSetting");
        // maxSpeed 15 and maxPeddlingTime 3 are the limits the tests check: speed levels off near
        // 15 and peddlingTime stops at 3.
        movement.forceValue = 10;
        movement.breakForce = 20;
        movement.maxSpeed = 15;
        bike.maxPeddlingTime = 3;
        bike.GetComponent<Rigidbody2D>().inertia = 20;

        var score = Add<ScoreManager>("ScoreManager", "ScoreManager");
        // Every public field declared on ScoreManager itself gets its own object named after the
        // field: Text fields a Text, all others an Image, which brings a RectTransform through its
        // RequireComponent. The names are what Show prints for each text.
        foreach (var field in typeof(ScoreManager).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
            field.SetValue(score, field.FieldType == typeof(Text) ? (Component)Add<Text>(field.Name) : Add<Image>(field.Name));
        }
        Add<Collider2D>("Road", "Road");

        var camera = Add<CAmeraController>("Main Camera");
        camera.player = bike.gameObject;
        camera.smooThtimeX = 0.2f;
        camera.smooThtimeY = 0.2f;
        camera.smooThtimeZ = 0.5f;
        camera.transform.position = new Vector3(3, 2, -35);
        var background = Add<bgFollow>("Background");
        background.player = bike.gameObject;
        background.transform.position = new Vector3(0, 5, 20);
    }

    /// <summary>
    /// The last word counts as the number whenever there are at least two words and it parses in
    /// invariant culture, so 0.5 reads the same in every locale. A command whose guard fails, such
    /// as slider with no slider or axis with two words, falls to default and is reported, not
    /// thrown.
    /// </summary>
    public static void Run(string line) {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // Looked up afresh for every command because a scene load replaces the manager; with no
        // object tagged GameManager this line throws.
        var gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        float value = 0;
        bool number = words.Length > 1 && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        switch (words[0]) {
            // Any public method of GameManager with no parameters can be clicked by its exact
            // name, for example click onClickPause; a wrong name finds nothing and falls to
            // default.
            case "click" when words.Length == 2 && typeof(GameManager).GetMethod(words[1], Type.EmptyTypes) is MethodInfo button:
                button.Invoke(gameManager, null);
                break;
            case "slider" when number && gameManager.volume:
                gameManager.volume.value = value;
                break;
            case "axis" when words.Length == 3 && number:
                SimpleInput.SetAxis(words[1], value);
                break;
            case "hold" or "release" when words.Length == 2:
                SimpleInput.SetButton(words[1], words[0] == "hold");
                break;
            case "touch" or "leave" when words.Length == 2 && Part(words[1]) is GameObject part:
                // A fresh Collision2D carries the road as the other object; the message reaches
                // only the scripts on that one part, not its parent or children.
                var road = new Collision2D { gameObject = GameObject.FindGameObjectWithTag("Road") };
                part.SendMessage(words[0] == "touch" ? "OnCollisionEnter2D" : "OnCollisionExit2D", road);
                break;
            case "wait" when number:
                // Runs whole frames of 1/60 s of real time, the count rounded: wait 0.1 is 6
                // frames and wait 0.05 is 3. The engine scales each frame by timeScale, so while
                // paused no game time passes.
                for (int frame = 0; frame < Math.Round(value * 60); frame++) Engine.Frame(1 / 60f);
                break;
            case "show":
                Show(gameManager);
                break;
            default:
                Console.WriteLine("Unknown command or bad number, skipped: " + line);
                break;
        }
    }

    // body is the bike itself; the wheels are its children 0 and 1.
    static GameObject Part(string name) {
        var bike = GameObject.FindGameObjectWithTag("Bicycle");
        // front gives 0 and back 1, the child indexes made by Child; an unknown name gives -1 and
        // so null, which makes touch or leave fall to default.
        int child = Array.IndexOf(new[] { "front", "back", "body" }, name);
        return !bike || child < 0 ? null : child == 2 ? bike : bike.transform.GetChild(child).gameObject;
    }

    static void Show(GameManager gameManager) {
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, gameState {gameManager.gameState}, timeScale {Time.timeScale}, fixedDeltaTime {Time.fixedDeltaTime}");
        Console.Write("canvases:");
        // Each scene fills only one of the two canvas classes; the other's fields stay null and
        // the is-GameObject test skips them.
        foreach (var canvas in new[] { Field<object>(gameManager, "startUiCanvas"), Field<object>(gameManager, "uiCanvas") }) {
            foreach (var field in canvas.GetType().GetFields()) {
                if (field.GetValue(canvas) is GameObject shown) Console.Write($" {field.Name} {(shown.activeSelf ? "on" : "off")}");
            }
        }
        Console.Write("\ntexts:");
        foreach (var text in Object.FindObjectsOfType<Text>()) Console.Write($" {text.name} \"{text.text}\"");
        Console.Write("\nsounds:");
        foreach (var sound in Object.FindObjectsOfType<AudioSource>()) Console.Write($" {sound.name} {sound.volume:0.00} {(sound.isPlaying ? "playing" : "stopped")}");
        Console.WriteLine(gameManager.volume ? $"\nslider {gameManager.volume.value:0.00}" : "");
        var bikeObject = GameObject.FindGameObjectWithTag("Bicycle");
        if (!bikeObject) return;
        var bike = bikeObject.GetComponent<CycleController>();
        var joints = Field<CycleController.PhysicSetting>(bike, "physicSetting");
        var health = GameObject.FindGameObjectWithTag("ScoreManager").GetComponent<ScoreManager>().currentHealthBarImage;
        var rider = Object.FindObjectsOfType<Man>()[0];
        Console.WriteLine($"health bar: x scale {health.rectTransform.localScale.x:0.00}, alpha {health.color.a:0.00}");
        Console.WriteLine($"bike: position {bike.transform.position}, velocity {bike.rb.velocity}, rotation {bike.rb.rotation:0.00}");
        Console.WriteLine($"motors: back {joints.backWheel.useMotor} {joints.backWheel.motor.motorSpeed}, front {joints.frontWheel.useMotor} {joints.frontWheel.motor.motorSpeed}");
        Console.WriteLine($"peddlingTime {bike.peddlingTime:0.00}, move {bike.move}; rider on the bike {rider.transform.parent != null}, animator {(rider.anim.enabled ? "on" : "off")}");
        Console.WriteLine($"camera {Object.FindObjectsOfType<CAmeraController>()[0].transform.position}, background {Object.FindObjectsOfType<bgFollow>()[0].transform.position}");
    }
}
