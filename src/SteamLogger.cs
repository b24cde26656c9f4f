/*
 * Mirrors Unity log messages on screen. HandleLog stamps each message with Time.time and keeps the
 * newest five in a static queue, and OnGUI lists them in a 140-pixel strip along the bottom edge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SteamLogger : MonoBehaviour
{
	private static Queue<string> queue = new Queue<string>(6);
    

	public SteamLogger() {

	}
	
	void OnEnable() {
		Application.logMessageReceived += HandleLog;
	}
	
	void OnDisable() {
		Application.logMessageReceived -= HandleLog;
	}

	void OnGUI() {
		GUILayout.BeginArea(new Rect(0, Screen.height - 140, Screen.width, 140));
		foreach (string log in queue) {
			GUILayout.Label(log);
		}
		GUILayout.EndArea();
	}
	
	void HandleLog(string message, string stackTrace, LogType type) {
        queue.Enqueue((Time.time + " - " + message));
		if (queue.Count > 5) {
			queue.Dequeue();
		}
	}
}
