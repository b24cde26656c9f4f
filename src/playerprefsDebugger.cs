/*
 * Deletes all PlayerPrefs on a backquote release, and the next release only restores the prompt.
 * Releases therefore alternate between deleting and resetting, and OnGUI shows the current state.
 */
using UnityEngine;

public class playerprefsDebugger : MonoBehaviour {
	
	bool showDeleteMessage = true;
	
	// Update is called once per frame
	void Update () {
		
		if(Input.GetKeyUp(KeyCode.BackQuote))
		{
			if(showDeleteMessage)
			{
				DeletePlayerprefs();
			}
			else
			{
				showDeleteMessage = true;
			}
		}
	}
	
	void DeletePlayerprefs()
	{
		Debug.Log("Delete PlayerPrefs");
		
		PlayerPrefs.DeleteAll();
		
		showDeleteMessage = false;
	}
	
	void OnGUI()
	{
		if(showDeleteMessage)
		{
			GUILayout.Label("Press ~ to delete playerprefs");
		}
		else
		{
			GUILayout.Label("Playerprefs deleted. Press ~ to refresh or restart the game to see results");
		}
	}
}
