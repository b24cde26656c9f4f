/*
 * Shows an on-screen label and flips debug on each backquote press. A press while debug is set
 * first deletes all PlayerPrefs.
 */
using UnityEngine;

public class playerPrefsDebug : MonoBehaviour {

	public string labelText;
		public bool debug;
	
	void OnGUI()
	{
		GUILayout.Label( labelText);
	}
	
	void Update () {

		if (debug)
						labelText = "press ~ to delete playerprefs";
				else
						labelText = "deleted playerprefs, press ~ to refresh\nrestart the game to see changes";

			//delete all playerpref
			if (debug && Input.GetKeyDown(KeyCode.BackQuote) )
			{
					PlayerPrefs.DeleteAll();
						debug = !debug;
			}
			else if( !debug && Input.GetKeyDown(KeyCode.BackQuote))
			{
						debug = !debug;
			}
	}
}
