/*
 * Sets backWheelCollide while this object touches something tagged Road and clears it when that
 * contact ends.
 */
using UnityEngine;

public class BackWheel : MonoBehaviour {

	public bool backWheelCollide;

	void OnCollisionEnter2D (Collision2D col) {
		
		if(col.gameObject.tag == "Road") {
			backWheelCollide = true;
		}
	}
	
	void OnCollisionExit2D (Collision2D col) {
		
		if(col.gameObject.tag == "Road") {
			backWheelCollide = false;
		}
	}
}
