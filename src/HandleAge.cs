using UnityEngine;

public class HandleAge : MonoBehaviour
{
    /// <summary>
    /// Seconds until the object removes itself; time is counted from its first Update.
    /// </summary>
    public float lifetime = 5.0f;
    private float currentLifetime;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        currentLifetime += Time.deltaTime;

        if(currentLifetime > lifetime)
        {
            Destroy(this.gameObject);
        }
	}
}
