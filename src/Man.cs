/*
 * Passes two animation values to its own Animator under configurable parameter names. At game over
 * it detaches from its parent and stops animating. CycleController calls Animate every playing
 * frame.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Man : MonoBehaviour {

    [SerializeField] 
    private AnimationSetting animationSettinng;

    [Serializable]
    public class AnimationSetting {
        public float forwardValue;
        public float bendingValue;
        public string forwardString = "Forward";
        /// <summary>
        /// The second parameter is named Flip here, unlike the vehicle's Bending.
        /// </summary>
        public string bendingString = "Flip";
    }

    public Animator anim;

    public Rigidbody2D rb;

    void Start() {

        if ( !anim ) {
            anim = gameObject.GetComponent<Animator>();
        }
        rb = GetComponent<Rigidbody2D>();
    }

    public void Animate(float forwardValue, float flipValue) {
        anim.SetFloat(animationSettinng.forwardString, forwardValue);
        anim.SetFloat(animationSettinng.bendingString, flipValue);
    }

    public void GameOver() {
        // Clearing the parent keeps the current world position, so the rider stops following the
        // vehicle.
        gameObject.transform.parent = null;
       anim.enabled = false;
    }
}
