/*
 * Drives a two-wheeled vehicle from SimpleInput axes and a Gas button. Update turns the Horizontal
 * and Vertical axes into a motor speed and a torque, drives the rider animations, tracks
 * single-wheel rides and updates the stamina value each frame. FixedUpdate applies those values to
 * the wheel joints and the Rigidbody2D only while the rider is not dead, the game is playing and
 * move is set. Start must run first, because it finds GameManager and ScoreManager by tag and the
 * Man and wheel scripts by child index. The first collision with a Road-tagged object during play
 * ends the run, notifies Man, ScoreManager and GameManager, and reports the summed single-wheel
 * distances.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
public class CycleController : MonoBehaviour {

    /// <summary>
    /// speed scales the wheel motor speed, rotationSpeed scales the body torque, forceValue scales
    /// the horizontal push, breakForce is the braking push and maxSpeed caps the velocity
    /// magnitude.
    /// </summary>
    [SerializeField] private MovementSetting movementSetting;
    [SerializeField] private PhysicSetting physicSetting;
    [SerializeField] private AnimationSetting animationSettinng;

    /// <summary>
    /// Cleared when stamina reaches its cap and set again only on a Gas press. It gates all physics
    /// in FixedUpdate and makes Animate send zeros.
    /// </summary>
    public bool move = true;

    
    public Rigidbody2D rb;
    public Animator anim;
    private float movement;
    private float rotation;
    
    private Vector2 cycleSpeed;
    /// <summary>
    /// Set only by GameOver and never cleared here. It stops input reading and physics, and it
    /// stops the crash handling from running twice.
    /// </summary>
    private bool dead;

    private float backWheelStartpos;
    private float backWheeEndPos;

    private float frontWheelStartPos;
    private float frontWheelEndPos;

    /// <summary>
    /// Stamina value that is shown on the health bar through ScoreManager.
    /// </summary>
    public float peddlingTime;
    private float peddlingStartTime;
    
    public float maxPeddlingTime; 

    /// <summary>
    /// Sums of whole tens of world units ridden on one wheel, with one addition for each finished
    /// ride.
    /// </summary>
    private int ridingOnBackWheel;
    private int ridingOnFrontWheel;
    
    private GameManager gameManager;
    private ScoreManager scoreManager;
    private Man man;

    public BackWheel backWheelScript;
    public FrontWheel frontWheelScript;

    [Serializable]
    public class MovementSetting {
        public float speed = 1500f;
        public float rotationSpeed = 500f;
        public float forceValue;
        public float breakForce;
        public float maxSpeed;
        
    }

    [Serializable]
    public class PhysicSetting {
        public WheelJoint2D backWheel;
        public WheelJoint2D frontWheel;
    }

    [Serializable]
    public class AnimationSetting {
        public float forwardValue;
        public float bendingValue;
        public string forwardString = "Forward";
        public string bendingString = "Bending";
    }


    void Start() {
        rb = gameObject.GetComponent<Rigidbody2D>();
        anim = gameObject.GetComponent<Animator>();
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        scoreManager = GameObject.FindGameObjectWithTag("ScoreManager").GetComponent<ScoreManager>();
        // Relies on child order: index 3 must hold Man, index 1 the back wheel and index 0 the
        // front wheel.
        man = gameObject.transform.GetChild(3).GetComponent<Man>();

        backWheelScript = transform.GetChild(1).GetComponent<BackWheel>();
        frontWheelScript = transform.GetChild(0).GetComponent<FrontWheel>();
    }



    void Update() {
        if (!dead && gameManager.gameState == GameStates.isPlaying) {
            // The axis is negated, so a Horizontal value of 1 with speed 1500 gives a motor speed
            // of -1500.
            movement = -SimpleInput.GetAxisRaw("Horizontal") * movementSetting.speed;
            rotation = SimpleInput.GetAxisRaw("Vertical") * movementSetting.rotationSpeed;
            Animate();
            CalculateSingleWheelRiding();
        }

        // Runs outside the state check, so stamina and the health bar keep updating after a crash
        // or while another game state is active.
        ContinousPeddlingTime();
    }

    /// <summary>
    /// Baselines that the held and released formulas measure from, so stamina continues from its
    /// stored value instead of restarting at zero.
    /// </summary>
    private float peddlingTimeAtPress;
    private float peddlingTimeAtRelease;

    /// <summary>
    /// Stamina grows while Gas is held and is capped at maxPeddlingTime. Reaching the cap clears
    /// move, which stops FixedUpdate until Gas is pressed again. Once Gas is released, with
    /// Horizontal at or below zero it drains at eight times the time since the release.
    /// </summary>
    private void ContinousPeddlingTime() {
        if (SimpleInput.GetButtonDown("Gas")) {
            peddlingStartTime = Time.time;
            // On the press frame the elapsed time is 0, so this is the stored value. For
            // example, 2 s stored plus 1.5 s held gives 3.5.
            peddlingTimeAtPress = peddlingTime + (Time.time - peddlingStartTime);
            move = true;
        }

        if (SimpleInput.GetButtonUp("Gas")) {
            gasButtonReleseTime = Time.time;
            // As on press, the elapsed time here is 0.
            peddlingTimeAtRelease = peddlingTime - (Time.time - gasButtonReleseTime);
        }

        if (SimpleInput.GetButton("Gas")) {
            peddlingTime = peddlingTimeAtPress + (Time.time - peddlingStartTime);
            
        }

        // Applied after the growth step, so while Gas stays held at the cap the value is
        // recomputed above the cap and clipped back each frame. move remains false until the next
        // press.
        if (peddlingTime > maxPeddlingTime) {
            move = false;
            peddlingTime = maxPeddlingTime;
            
        }

        if (peddlingTime > 0 && SimpleInput.GetAxisRaw("Horizontal") <= 0 && !SimpleInput.GetButton("Gas")) {
            // For example, 4 at release and 0.25 s since then gives 4 - 2 = 2. The check runs
            // before the subtraction, so the last step can leave a value below zero.
            peddlingTime = peddlingTimeAtRelease - ((Time.time - gasButtonReleseTime) * 8f);            
        }

        // maxPeddlingTime must be above zero, because the bar divides by it.
        scoreManager.UpdateHelthBar(peddlingTime, maxPeddlingTime);
    }

    /// <summary>
    /// True from the start of a one-wheel ride until both wheels touch again.
    /// </summary>
    private bool startMeasureBackWheelRiding;
    private bool startMeasureFrontWheelRiding;

    /// <summary>
    /// Measurement starts when only one wheel touches and the body angle is inside the window. The
    /// start position is taken on the first such frame. Measurement ends when both wheels touch.
    /// </summary>
    private void CalculateSingleWheelRiding() {
        if (backWheelScript.backWheelCollide && !frontWheelScript.frontWheelCollide) {
            // Rigidbody2D.rotation is in degrees, so the window excludes both ends: 12 starts a
            // ride, while 10 or 15 does not.
            if (rb.rotation > 10 && rb.rotation < 15 && !startMeasureBackWheelRiding) {
                startMeasureBackWheelRiding = true;
                backWheelStartpos = transform.position.x;
                Debug.Log("BackWheelRidingStart");
            }
        }
        else if (backWheelScript.backWheelCollide && frontWheelScript.frontWheelCollide) {
            if (startMeasureBackWheelRiding) {
                backWheeEndPos = transform.position.x;
                startMeasureBackWheelRiding = false;
                // Each ride adds its own meters. For example, a total of 3 and a 40-unit ride gives
                // 3 + 40 / 10 = 7.
                ridingOnBackWheel += (int)((backWheeEndPos - backWheelStartpos) / 10);
                Debug.Log(" stop ridingon back wheel ");
            }

            if (startMeasureFrontWheelRiding) {
                frontWheelEndPos = transform.position.x;
                startMeasureFrontWheelRiding = false;
                // The cast truncates, so a 9-unit front-wheel ride adds 0.
                ridingOnFrontWheel += (int)((frontWheelEndPos - frontWheelStartPos) / 10);
                Debug.Log(" stop ridingon front wheel ");
            }
        }
        else if (!backWheelScript.backWheelCollide && frontWheelScript.frontWheelCollide) {
            // Mirror of the back-wheel window: the angle must lie strictly between -15 and -10
            // degrees.
            if (rb.rotation > -15 && rb.rotation < -10 && !startMeasureFrontWheelRiding) {
                startMeasureFrontWheelRiding = true;
                frontWheelStartPos = transform.position.x;
                Debug.Log("Front WheelRidingStart");
            }
        }
    }

    void FixedUpdate() {
        if (!dead && gameManager.gameState == GameStates.isPlaying && move) {
            // With no input the motors are switched off so the wheels roll freely. A motor left at
            // speed 0 with high torque would hold them still.
            if (movement == 0) {
                physicSetting.backWheel.useMotor = false;
                physicSetting.frontWheel.useMotor = false;
            }
            else {
                physicSetting.backWheel.useMotor = true;
                physicSetting.frontWheel.useMotor = true;
                // One motor value is shared by both wheels. The high torque limit lets the wheels
                // reach the requested speed under most loads.
                JointMotor2D motor = new JointMotor2D {
                    motorSpeed = movement,
                    maxMotorTorque = 10000
                }; 
                physicSetting.backWheel.motor = motor;
                physicSetting.frontWheel.motor = motor;
            }

            // Braking: while moving toward +x a backward force is added. Once moving toward -x the
            // x position is frozen, which replaces every other constraint until Horizontal returns
            // to zero or above.
            if (SimpleInput.GetAxisRaw("Horizontal") < 0) {
                if (rb.velocity.x > 0) {
                    rb.AddForce(new Vector2(-movementSetting.breakForce, 0), ForceMode2D.Force);
                }

                if (rb.velocity.x < 0) {
                    rb.constraints = RigidbodyConstraints2D.FreezePositionX;
                }
            }
            else if (SimpleInput.GetAxisRaw("Horizontal") >= 0) {
                rb.constraints = RigidbodyConstraints2D.None;
            }
            
            cycleSpeed = rb.velocity;
            // Keeps the direction and scales the length. For example, velocity (30, 40) has
            // magnitude 50, so a maxSpeed of 25 gives (15, 20).
            if (cycleSpeed.magnitude > movementSetting.maxSpeed) {
                cycleSpeed = cycleSpeed.normalized;
                cycleSpeed *= movementSetting.maxSpeed;
                rb.velocity = cycleSpeed;
            }

            
            // Backward motion is removed while the vertical speed is kept.
            if (rb.velocity.x < 0) {
                rb.velocity = new Vector2(0f, rb.velocity.y);
            }

            // Horizontal input pushes the body directly as well as turning the motors. The torque
            // is negated, so a Vertical value of 1 with rotationSpeed 500 gives -500.
            rb.AddForce(new Vector2(SimpleInput.GetAxisRaw("Horizontal") * movementSetting.forceValue, 0f));
            rb.AddTorque(-rotation);
        }
    }

    private void Animate() {
        // Without stamina the rider and vehicle both fall back to their neutral poses.
        if (!move) {
            anim.SetFloat(animationSettinng.forwardString, 0f);
            anim.SetFloat(animationSettinng.bendingString, 0f);
            man.Animate(0f, 0f);
        }
        else {
            // Uses the smoothed axes rather than the raw ones, so the poses blend in. The values
            // are stored in the settings as well as sent.
            animationSettinng.forwardValue = SimpleInput.GetAxis("Vertical");
            animationSettinng.bendingValue = SimpleInput.GetAxis("Horizontal");
            anim.SetFloat(animationSettinng.forwardString, animationSettinng.forwardValue);
            anim.SetFloat(animationSettinng.bendingString, animationSettinng.bendingValue);
            man.Animate(animationSettinng.forwardValue, animationSettinng.bendingValue);
        }
    }

    void OnCollisionEnter2D(Collision2D col) {
        if (col.gameObject.tag == "Road") {
            // The order matters: dead is set first so later calls see the run as over. Rides that
            // are still in progress at the crash are not added to the reported totals.
            if (!dead && gameManager.gameState == GameStates.isPlaying) {
                GameOver();
                man.GameOver();
                scoreManager.GameOver();
                gameManager.GameOver();
                scoreManager.RidingOnSingleWheel(ridingOnFrontWheel, ridingOnBackWheel);
            }
        }
    }


    private void GameOver() {
        dead = true;
    }

    /// <summary>
    /// Time of the last Gas release, which the drain formula counts from.
    /// </summary>
    private float gasButtonReleseTime;
}
