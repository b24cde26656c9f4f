using UnityEngine;

/**
 * A script to make the instruction text disabled or enabled depending on what input was selected.
 */
public class WidgetManager : MonoBehaviour {

	public LocalizeWidget lw;
	
	// Update is called once per frame
	void Update () {
		if(lw != null) {
			//Disable if it's game object is not active in hierarchy,but the script is still enabled
			if(!lw.gameObject.activeInHierarchy && lw.enabled) {
				lw.enabled = false;
			}
			//Enable if the game object is active in hierarchy and the script is not enabled
			if(lw.gameObject.activeInHierarchy && !lw.enabled) {
				lw.enabled = true;
			}
		} else {
			lw = GameObject.Find("ControlsInstructionText").GetComponent<LocalizeWidget>();
		}
	}
}
