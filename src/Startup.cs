/*
 * Disables screen sleep, then immediately loads the next scene in build order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Startup : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
	}
}
