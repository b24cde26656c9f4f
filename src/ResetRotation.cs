using UnityEngine;

/// <summary>
/// A rotation of 0 counts as 360, so if it changes a little it will keep using very high numbers causing breaking in calculations.
/// </summary>
public class ResetRotation : MonoBehaviour {
	/// <summary>
	/// Runs after every Update, so any rotation set during the frame is undone before rendering.
	/// </summary>
	public void LateUpdate() {
		if(transform.rotation != Quaternion.Euler(0,0,0))
			transform.rotation = Quaternion.Euler(0,0,0);
	}
}
