/*
 * Forces this object's world rotation to none every frame, whatever its parent does.
 */
using UnityEngine;

public class TricycleWheelFix : MonoBehaviour {
    private Transform transform;

    void Start () {
        transform = GetComponent<Transform>();
    }
	
	void Update () {
        transform.rotation = Quaternion.identity;
    }
}
