/*
 * On start destroys every active GameObject, itself included, and loads the first scene in the
 * build.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartScript : MonoBehaviour
{
	void Start () {
		foreach(GameObject go in FindObjectsOfType<GameObject>())
		{
			Destroy(go.gameObject);
		}
		SceneManager.LoadScene(0);
	}
}
