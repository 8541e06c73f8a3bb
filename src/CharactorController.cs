/*
 * Each frame copies the vertical and horizontal input axes into two Animator floats whose
 * parameter names come from the Inspector, Forward and Bending by default.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CharactorController : MonoBehaviour {
	[SerializeField]
	private AnimationSetting animationSettinng;
	
	public Animator anim;

	#region Initialization
	
	void Start () {
		if(anim == false){
			anim = gameObject.GetComponent<Animator>();
		}
		
	}
	
	#endregion

	void Update () {
		
		Animate();
	}
	
	private void Animate(){
		animationSettinng.forwardValue = SimpleInput.GetAxis("Vertical");
		animationSettinng.bendingValue = SimpleInput.GetAxis("Horizontal");
		
		// The Animator controller needs float parameters with exactly these names for the values
		// to take effect.
		anim.SetFloat(animationSettinng.forwardString, animationSettinng.forwardValue);
		anim.SetFloat(animationSettinng.bendingString, animationSettinng.bendingValue);
	}

	[System.Serializable]
	public class AnimationSetting{
		public string forwardString = "Forward";
		public float forwardValue=0;
		public string bendingString = "Bending";
		public float bendingValue=0;
	}
}
