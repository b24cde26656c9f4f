/*
 * Spins the icon about the view axis, multiplying rotationSpeed by 61/60 each frame until it
 * reaches at least 240.
 */
using UnityEngine;

public class RotatingLoadingIcon : MonoBehaviour {
    public GameObject iconObject;
	public float rotationSpeed = 60f;
    	
	void Update () {
        RotateIcon(rotationSpeed);
    }

    void RotateIcon(float speed)
    {
        iconObject.transform.Rotate(Vector3.back * speed * Time.deltaTime);  
        if(rotationSpeed < 240f)
        {
            rotationSpeed += (rotationSpeed/60f);
        }
    }

}
