/*
 * Shakes this transform by adding a shrinking offset every 0.02 seconds; calling Shake again stops
 * any shake already running.
 */
using UnityEngine;
using System.Collections;

public class CameraShaker : MonoBehaviour {
	
	public void Shake(float radius) {
		StopAllCoroutines();
		
		StartCoroutine(ShakeRoutine(radius));
	}
	
	IEnumerator ShakeRoutine(float radius) {
		float randomAngle = Random.value * Mathf.PI * 2;
		
		Vector3 offset = new Vector2(Mathf.Sin(randomAngle) * radius, Mathf.Cos(randomAngle) * radius);
		
		while(radius > 0.1f) {
			yield return new WaitForSeconds(0.02f);
			
			// Radius shrinks 10% per step, so a 0.2 shake adds 7 offsets (0.2×0.9^7 ≈ 0.096 ends
			// it).
			radius *= 0.9f;
			
			// Each step turns the direction 120 to 240 degrees, so successive offsets point
			// roughly away from each other.
			randomAngle += (Mathf.PI * 0.667f) + (Mathf.PI * 0.667f) * Random.value;
			
			offset = new Vector2(Mathf.Sin(randomAngle) * radius, Mathf.Cos(randomAngle) * radius);
			
			transform.position += offset;
		}
	}
}
