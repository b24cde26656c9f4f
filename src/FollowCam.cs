using UnityEngine;
using System.Collections;
using iO;

/// <summary>
/// Dynamic camera following the character.
/// The camera's damping (lag) depends on the character's speed.
/// A cutscene focuses the camera on the character on startup.
/// </summary>

public class FollowCam : MonoBehaviour
{
	Player player;
	Rigidbody playerRigid;
	
	Camera cam;

	public float idleDuration = 3.0f;
	
	float focusDuration = 1.0f;
	
	// Base damping, scaled by the log10 of the character's squared velocity (faster movement means a tighter follow)
	public float defaultDamping = 5.0f;
	
	public float sizeDamping = 8.0f;
	
	public float defaultSize = 10.0f;
	
	public float scaleMultiplier = 0.8f;
	
	public float velocityMultiplier = 0.4f;
	
	float currentDamping = 1.0f;
	
	// Finding references
	void Awake()
	{
		player = (Player)FindObjectOfType(typeof(Player));
		playerRigid = player.GetComponent<Rigidbody>();
		cam = GetComponent<Camera>();
		
		// End looks up a CameraShaker on Camera.main, so this camera has to carry one.
		gameObject.AddComponent<CameraShaker>();
	}
	
	// Start camera routines
	void Start()
	{
		StartCoroutine(Idle());
	}
		
	/// <summary>
	/// Waits at most idleDuration seconds and ends early once InputManager reports input, so any
	/// touch starts the focus sooner.
	/// </summary>
	IEnumerator Idle()
	{
		float time = 0;
		
		while( time < idleDuration && InputManager.Instance.Idle)
		{
			yield return null;
			
			time += Time.deltaTime;
		}
		
		StartCoroutine(Focus());
	}
	
	/// <summary>
	/// The target is read again each frame, so the blend still ends on the character if it moves
	/// during the focus.
	/// </summary>
	IEnumerator Focus()
	{
		// Focus the camera on the character for a split second.
		
		float time = 0.0f;
		float startCamSize = cam.orthographicSize;
		Vector3 startPos = transform.position;
		
		while( time < focusDuration )
		{
			float t = time / focusDuration;
			
			Vector3 targetpos = player.transform.position;
			targetpos.z = startPos.z;
			
			transform.position = Util.SmoothStep(startPos, targetpos, t);
			
			// Size follows the character's x scale: 10 * 0.8 * scale 1.5 gives 12.
			float targetsize = defaultSize * scaleMultiplier * player.transform.localScale.x;
			
			cam.orthographicSize = Mathf.SmoothStep(startCamSize, targetsize, t);
			
			yield return null;
			
			time += Time.deltaTime;
		}
		
		StartCoroutine( Follow() );
	}
	
	// Follow the character with a dynamic damping.
	IEnumerator Follow()
	{
		while(enabled)
		{
			Vector3 targetpos = player.transform.position;
			Vector3 currentPos = transform.position;
			
			// Keep z the same to prevent conflict with the main parallaxing camera
			targetpos.z = currentPos.z;
			
			// Uses last frame's damping, which starts at 1. At speed 10, sqrMagnitude 100 gives
			// log10 2, so 5 * 2 * 0.4 = 4. At rest the log is negative or infinite and the Max
			// holds it at 1.
			transform.position = Vector3.Lerp(currentPos, targetpos, currentDamping * Time.deltaTime);
			
			// Camera zoom / size
			float targetsize = defaultSize * scaleMultiplier * player.transform.localScale.x;
			
			cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, targetsize, sizeDamping * Time.deltaTime);
			
			// Dynamic damping
			currentDamping = Mathf.Max(1.0f, defaultDamping * Mathf.Log10(playerRigid.velocity.sqrMagnitude) * velocityMultiplier);

			yield return null;
		}
	}
}
