using UnityEngine;

public class RotateYAxis : MonoBehaviour
{
    public float yRatePerSec = 15.0f;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Only the Y angle is rebuilt, so any tilt on X or Z is lost each frame.
        float angleY = gameObject.transform.rotation.eulerAngles.y;
        // Example: 360 degrees per second at 60 fps turns 6 degrees a frame.
        angleY += (yRatePerSec * Time.deltaTime);
        gameObject.transform.rotation = Quaternion.AngleAxis(angleY, Vector3.up);
	}
}
