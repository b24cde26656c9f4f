using UnityEngine;

public class Portal : MonoBehaviour {

	public Portal target;
	/// <summary>
	/// Set on the receiving portal so the arriving body's first exit there does not send it back.
	/// </summary>
	protected bool isBeingPortedTo = false;

	public AnimationCurve flashX;
	public AnimationCurve flashY;

	public Transform flash; // flash todissapear
	private Player player;

	public float inactiveTime = 0.5f;
	float timeSinceLastInteraction = 0.0f;

	void Start(){
		player = FindObjectOfType(typeof(Player)) as Player;
	}

	void Update(){
		if (flash != null) {
			// The flash size follows the character's distance through the two curves.
			float dist = Vector3.Distance (this.transform.position, player.transform.position);
			Vector3 vscale = Vector3.one;
			vscale.x = flashX.Evaluate (dist);
			vscale.y = flashY.Evaluate (dist);
			flash.localScale = vscale;
		}
	}

	void FixedUpdate(){
		timeSinceLastInteraction += Time.fixedDeltaTime;
	}

	/// <summary>
	/// Teleporting happens on exit, not entry.
	/// </summary>
	public void OnTriggerExit(Collider other){
		// target -> porter ---- current -> porting
		if(target){
			if(isBeingPortedTo){
				// Uses up the flag. Only the first exit after an arrival is ignored.
				SetBeingPortedTo(false);
			}
			else{
				if(SFXManager.Instance != null)
					SFXManager.Instance.PlayOneTime("Portal");

				GameObject go = other.gameObject;
				if(go){
					if(go.transform && go.GetComponent<Rigidbody>()){
						target.SetBeingPortedTo(true);
						
						// Position 
						Vector3 fromPos = go.transform.position;
						Vector3 toPos   = target.transform.position;
						
						// Set position in world
						go.transform.position = toPos;
						
						// Velocity relative to this portal
						Vector3 vel = Quaternion.Inverse(transform.rotation) * go.GetComponent<Rigidbody>().velocity;
						
						// Rotate the velocity into the orientation of the target portal
						go.GetComponent<Rigidbody>().velocity = target.transform.rotation * vel;
						
						Player player = go.GetComponentInChildren<Player>();
						
						// Added teleport to 'character' so it will interpolate properly around the teleporation point
						// Proper lerping
						if(player != null)
							player.Teleport(fromPos, toPos, true);
					}
					else
					{
						Debug.LogWarning("[Portal]: The gameobject we try to port is not has no transform and/or rigid body");
					}
				}
			}
		}
		else if(timeSinceLastInteraction > inactiveTime)
		{ 
			// Acts as a wall
			timeSinceLastInteraction = 0.0f;
			GameObject go = other.gameObject;
			if(go.GetComponent<Rigidbody>())
				go.GetComponent<Rigidbody>().velocity = -go.GetComponent<Rigidbody>().velocity;
		}
	}
	
	public void SetBeingPortedTo(bool portedTo)
	{
		isBeingPortedTo = portedTo;
	}
}
