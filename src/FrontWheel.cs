/*
 * Sets frontWheelCollide while this object touches something tagged Road and clears it when that
 * contact ends.
 */
using UnityEngine;

public class FrontWheel : MonoBehaviour {

	public bool frontWheelCollide;

	void OnCollisionEnter2D (Collision2D col) {
		
		if(col.gameObject.tag == "Road") {
			frontWheelCollide = true;
		}
	}
	
	void OnCollisionExit2D (Collision2D col) {
		
		if(col.gameObject.tag == "Road") {
			frontWheelCollide = false;
		}
	}
}
