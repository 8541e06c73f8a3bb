/*
 * Drives a 2D bicycle: Update turns horizontal input into a motor speed that FixedUpdate applies
 * to the back wheel joint. When a trigger on this object touches something tagged Road, it starts
 * slow motion, reports game over and disables both wheel joints, and after that no input or motor
 * update runs.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Rigidbody2D))]
public class BicycleController : MonoBehaviour {

	[SerializeField]
	private MovementSetting movementSetting;
	public Animator anim;
	[SerializeField]
	private PhysicSetting physicSetting;
	
	bool dead = false;

    GameObject scoreManagerObject;
    GameManager gameManager;

	#region Initilaization
	
	void Awake () {
		
		// Unassigned Unity objects test false, so the attached Animator is fetched only when none
		// was set in the Inspector.
		if(anim == false){
			anim = GetComponent<Animator>();
		}
		if(gameManager == false){
			gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
		}
	}
	
	void Start () {
		scoreManagerObject = GameObject.FindGameObjectWithTag("ScoreManager");
	}
	
	void Update () {


		if(!dead){
			// The input is negated, so a full right input of 1 at speed 1500 gives a motor speed
			// of -1500.
			movementSetting.movement = -SimpleInput.GetAxis("Horizontal") * movementSetting.speed;
		}
		
	}
	
	void FixedUpdate () {

		if(!dead){

			// With no input the motor is switched off, so the wheel rolls freely instead of being
			// driven at speed zero.
			if(movementSetting.movement == 0){
				physicSetting.backWheel.useMotor = false;
			}
			else{
				physicSetting.backWheel.useMotor = true;

				JointMotor2D motor = new JointMotor2D();

				motor.motorSpeed = movementSetting.movement;
				motor.maxMotorTorque = movementSetting.rotatTorqu;

				physicSetting.backWheel.motor = motor;
			}

			physicSetting.rb.AddTorque(-movementSetting.rotation * movementSetting.rotationSpeed);
		}
	}

	[System.Serializable]
	public class MovementSetting {
		
		public float rotatTorqu;
		public float speed = 1500f;
		public float movement;
		public float rotation;
		public float rotationSpeed = 15f;
	}

	[System.Serializable]
	public class PhysicSetting {
		public WheelJoint2D backWheel;
		public WheelJoint2D FrontWheel;
		public Rigidbody2D rb;
	}


	#endregion

	#region GameOverFunction

	void OnTriggerEnter2D(Collider2D other) {
		
		if(other.gameObject.tag == "Road") {
            gameManager.DoSlowMotion();
            OnGameOver();
		}
	}
	
	void OnGameOver() {
		
		dead = true;

        scoreManagerObject.GetComponent<ScoreManager>().GameOver();
		
		Debug.Log("GameOver");
		
		anim.SetFloat("Speed", 0.0f);
		
		physicSetting.backWheel.enabled = false;
		physicSetting.FrontWheel.enabled = false;
	}
	#endregion


}
