/*
 * Gathers every ControlScheme component on this GameObject at Start and draws a row of buttons
 * labelled with their type names. Clicking a button disables all schemes and then enables only the
 * chosen one.
 */
using UnityEngine;

public class TestControlsGUI : MonoBehaviour
{
	private ControlScheme[] controlSchemes;

	// Use this for initialization
	void Start()
	{
		controlSchemes = GetComponents<ControlScheme>();
	}

	void OnGUI()
	{
		GUILayout.BeginHorizontal();
		for(int i = 0; i < controlSchemes.Length; i ++)
		{
			ControlScheme scheme = controlSchemes[i];

			if(GUILayout.Button(scheme.GetType().Name, GUILayout.MinHeight(50), GUILayout.MinWidth(50)))
			{
				EnableControlScheme(i);
			}
		}
		GUILayout.EndHorizontal();
	}

	private void EnableControlScheme(int index)
	{
		foreach(ControlScheme scheme in controlSchemes)
		{
			scheme.enabled = false;
		}

		controlSchemes[index].enabled = true;
	}
}
