using UnityEngine;

public class HUDRES : MonoBehaviour {
	GUIText guiText;

	void  Start () {
		guiText = GetComponent<GUIText>();
		
		// Well, we definitely need something to put our resolution in
		if (!guiText) {
			Debug.Log("UtilityResolution needs a GUIText component!", this);
			enabled = false;
			return;
		}
	}

	void  Update () {
		// Rewritten every frame so the text follows window resizes, for example 1920x1080.
		guiText.text = string.Format("{0}x{1}", Screen.width, Screen.height);
	}
}
