using UnityEngine;

/// <summary>
/// Very simple script for quiting the program.
/// </summary>
public class QuitScript : MonoBehaviour {

	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Application.Quit has no effect inside the editor.
			Application.Quit();
			return;
		}
	}
}
