/*
 * Plays the level-end animation on the player. It teleports the player onto this object, squashes
 * it to half height, widens and speeds up both particle objects and snaps the camera onto the
 * player. The squash is held for one second, then the scale follows a sine until it nearly
 * vanishes and the player object is deactivated.
 */
using UnityEngine;
using System.Collections;

public class EndEffects : MonoBehaviour
{
	public GameObject particles;
	public GameObject particles2;

	public void Trigger() {
		StartCoroutine(TriggerRoutine());
	}

	IEnumerator TriggerRoutine() { 
		Debug.Log("Test: Frequence of method!",this);

		float timer = 1f;

		Player player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		player.Teleport (player.transform.position,this.transform.position,false);
		player.transform.localScale = new Vector3 (1.0f,0.5f,1.0f);

		//particles PS_endtriggerDissapere
		particles.transform.localScale = new Vector3(2f, 0.1f, 2f);
		ParticleSystem.EmissionModule emit = particles.GetComponent<ParticleSystem> ().emission;
		ParticleSystem.MainModule main = particles.GetComponent<ParticleSystem> ().main;
		emit.rateOverTime = 70f;
		main.startLifetime = 4f;

		particles2.transform.localScale = new Vector3(2f, 0.1f, 2f);
		emit = particles2.GetComponent<ParticleSystem> ().emission;
		main = particles2.GetComponent<ParticleSystem> ().main;
		emit.rateOverTime = 70f;
		main.startLifetime = 4f;

		//get mainCamera
		FollowCam maincamRef = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<FollowCam> ();

		//settup cam position, derference between the FollowCam script.
		maincamRef.transform.position = player.transform.position - new Vector3 (0, 0, 10);

		float time = Time.timeSinceLevelLoad;
		int elseCount = 0;
		while (enabled) {
			if (timer > 0) {
				timer -= Time.deltaTime;

				player.transform.localScale = new Vector3 (1.0f,0.5f,1.0f);
			} else {
				// elseCount makes this run once, so time marks the first frame after the
				// one-second hold.
				if (elseCount < 1) {
					elseCount += 1;
					time = Time.timeSinceLevelLoad;
				}

				//using sin wave as the height elimination 
				player.transform.localScale = new Vector3 (1.0f,0.5f,1.0f) + new Vector3 (1.0f,0.5f,1.0f) * Mathf.Sin((time - Time.timeSinceLevelLoad) / 5f) * 8f;

				//the end --- the player status = dead ---
				if (player.transform.localScale.magnitude < 0.05f) {
					player.gameObject.SetActive (false);
				}
			}

			yield return null;
		}
	}
}
