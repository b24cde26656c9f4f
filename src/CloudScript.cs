using UnityEngine;

public class CloudScript : MonoBehaviour
{
    public Transform cam;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if ( cam.transform.position.x > transform.position.x + 400 )
            transform.position = new Vector3( transform.position.x + 600, transform.position.y, transform.position.z );

    }
}
