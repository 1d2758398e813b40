/*
 * Tracks whether the player is inside this trigger. Entering sets GameState.playerInUpdraft and
 * leaving clears it, and GameState reads the flag each frame to choose lift or descent and the
 * fan's yaw rate.
 */
using UnityEngine;

public class HandleUpdraftCollision : MonoBehaviour
{
    public GameState gameStateComponent;

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnTriggerEnter(Collider other)
    {       
        if(other.tag == "Player")
        {
            this.gameStateComponent.playerInUpdraft = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            this.gameStateComponent.playerInUpdraft = false;
        }
    }
}
