using UnityEngine;

public class HandleEnemy : MonoBehaviour
{
    /// <summary>
    /// Left at -1 until GameState sets a unique ID at spawn time.
    /// </summary>
    public int enemyID = -1;
    /// <summary>
    /// True until the enemy first reaches its nav point; after that it heads for the crystals.
    /// </summary>
    public bool movingToNavPoint = true;

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
