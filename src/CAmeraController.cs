/*
 * Follows the player only while the game is playing, easing x and y toward the player's position
 * plus the starting offset. Depth eases toward one of two distances behind the player, picked from
 * the player's horizontal speed.
 */
using UnityEngine;

public class CAmeraController : MonoBehaviour {

	public GameObject player;       //Public variable to store a reference to the player game object
	
	
	private Vector2 offset;         //Private variable to store the offset distance between the player and camera
    public float smooThtimeX;
    public float smooThtimeY;
    public float smooThtimeZ;
    public float velocityX;
    private GameManager gameManager;

    private Vector3 velocity;

    private float posZ = -35;


    // Use this for initialization
    void Start () {
        // The offset is taken once, so later moves keep this starting x and y spacing, and the z
        // part is dropped by the Vector2.
        offset = transform.position - player.transform.position;

        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        
	}


	void FixedUpdate () {

        if(gameManager.gameState == GameStates.isPlaying) {
            float posX = Mathf.SmoothDamp(transform.position.x, player.transform.position.x + offset.x, ref velocity.x, smooThtimeX);
            float posY = Mathf.SmoothDamp(transform.position.y, player.transform.position.y + offset.y, ref velocity.y, smooThtimeY);

            velocityX = player.GetComponent<CycleController>().rb.velocity.x;
            // Above 10 it eases to 40 behind, more slowly; any speed up to 10 also passes the next
            // test and eases to 30.
            if (velocityX > 10f)
            {
                posZ = Mathf.SmoothDamp(transform.position.z, player.transform.position.z - 40, ref velocity.z, smooThtimeZ * 1.5f);
            }
            else if (velocityX < 20)
            {
                posZ = Mathf.SmoothDamp(transform.position.z, player.transform.position.z - 30, ref velocity.z, smooThtimeZ);
            }


            transform.position = new Vector3(posX, posY, posZ);

        }

	}
}
