/*
 * Reports player crashes to GameState. A collision with anything tagged Terrain or Jet stores the
 * first contact point and raises the flag that triggers the explosion and game over.
 */
using UnityEngine;

public class HandlePlayer : MonoBehaviour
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

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Terrain" || collision.collider.tag == "Jet")
        {
            gameStateComponent.reportedTerrainCollisionContactPoint = collision.contacts[0];
            gameStateComponent.reportedTerrainCollision = true;
        }
    }
}
