using UnityEngine;

public class PlayerCollisionSmoke : MonoBehaviour {

	private GUISkin skin;
	private Player player; 
	private PlayerBlend playerBlend;
	private Renderer playerBlendRenderer;
	private Rigidbody playerbody;
	private ParticleSystem sys;
	private float startSize, startLifetime;
	private Color startColor;
	
	private const float inheritVelocity = -2f;

	// Rotates the initial direction of the emitted particles randomly
	private const float randomnessDegrees = 10f;

	private const float minTorque = 0.5f;

	private const float minVelocity = 5f;

	public float AccelerationDiffThreshold = 30f;
	public float AccelerationThreshold = 20f;
	public float speedBeforeBraking = 60f;
	public float blendWeightThreshold = 0.4f;

	private Vector3 acceleration;
	private Vector3 lastVelocity;

	public bool braking; 
	
	[HideInInspector]
	public float blendWeightValue;
	public bool blendWeight;

	void Awake()
	{
		skin = new GUISkin();
		skin.label.normal.textColor = Color.white;
		skin.label.fontSize = 72;
		
	}

	void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		playerbody = player.GetComponent<Rigidbody> ();
        playerBlend = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<PlayerBlend>();
        playerBlendRenderer = playerBlend.gameObject.GetComponent<Renderer>();

        var handler = player.GetComponent<PlayerCollisionHandler> ();
        handler.OnCollisionEnterEvent += OnCollision;
        handler.OnCollisionStayEvent += OnCollision;

        sys = GetComponent<ParticleSystem> ();
        startSize = sys.main.startSize.constant;
        startLifetime = sys.main.startLifetime.constant;
        startColor = sys.main.startColor.color;
	}

    void FixedUpdate()
	{
		// These make the particles world-space-ish
		transform.parent = null;
		transform.localScale = Vector3.one;
		transform.parent = player.transform;

		braking = checkBraking ();
	}

	bool checkBraking()
    {
		Vector3 angularVel = playerbody.angularVelocity; //gived angular velocity

		//acceleration of the rigidbody compared to last frame. Divided by time.deltatime to get a framerate independent acceleration
        acceleration = (playerbody.angularVelocity - lastVelocity) / Time.deltaTime;

        //storing the angular velocity of the rigidbody as the lastVelocity of the frame
        lastVelocity = playerbody.angularVelocity;

		blendWeightValue = playerBlendRenderer.material.GetFloat ("_BlendWeight");

		//check if the blendWeight is under a certain value
		if(blendWeightValue <= blendWeightThreshold)
        {
			blendWeight = true;
        }
        else
        {
			blendWeight = false;
		}
		
        //if there is acceleration against the velocity (braking), and there is major input (otherwise the rigidbody just stops), return true;
        if (Mathf.Abs(acceleration.z) >= AccelerationThreshold && Input.anyKey && blendWeight && angularVel.sqrMagnitude > speedBeforeBraking)
        {
			return true;
        }
        return false;
    }

	void OnGUI()
	{
		GUILayout.Label ("blendweight: " + blendWeightValue + "/" + blendWeightThreshold);
	}

	void OnCollision(Collision collision)
	{
		ContactPoint contact = collision.contacts[0];
		Vector3 vel = playerbody.velocity;
		
		if(braking)
		{
			// Particle trajectory
			Vector3 direction = playerbody.velocity * inheritVelocity;
			
			// Randomize emission direction
			float emissionAngle = (Random.value - 0.5f) * 2f * randomnessDegrees + 180f;
			direction = Quaternion.AngleAxis(emissionAngle, Vector3.forward) * direction;

			sys.Emit(contact.point, direction, startSize * playerbody.transform.localScale.x, startLifetime, startColor);
		}
	}

}
