using UnityEngine;

public class bgFollow : MonoBehaviour
{
    public GameObject player;

    private Vector3 offset;
 
    // Use this for initialization
    void Start()
    {
        // The offset is captured once, so the starting gap is kept.
        offset = transform.position - player.transform.position;
    }
 

    // Update is called once per frame
    void LateUpdate()
    {
        // Only X follows the player; Y and Z stay fixed.
        transform.position = new Vector3(player.transform.position.x + offset.x, transform.position.y, transform.position.z);

    }
}
