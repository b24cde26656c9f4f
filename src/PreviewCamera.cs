using UnityEngine;

/// <summary>
/// Camera that is placed at a fixed depth on startup.
/// </summary>

[RequireComponent(typeof(Camera))]
public class PreviewCamera : MonoBehaviour
{
	void Awake()
	{
		// Only depth is forced. x and y keep their scene placement.
		transform.position = new Vector3( transform.position.x, transform.position.y, -10.0f);
	}
}
