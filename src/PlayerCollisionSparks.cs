using UnityEngine;
using iO;

[RequireComponent(typeof(AudioSource))]
public class PlayerCollisionSparks : MonoBehaviour
{
    public AudioClip speedUpSound;
    private Player player;
    private Rigidbody playerbody;

    private ParticleSystem sys;
    private AudioSource source;
    private float startSize, startLifetime;
    private Color startColor;

    // The fraction of the player's current velocity given to the emitted particles
    private const float inheritVelocity = 0.29f;

    // Rotates the initial direction of the emitted particles randomly
    private const float randomnessDegrees = 14.8f;

    // The velocity required to emit particles from a collision on the player
    private const float minVelocity = 28f;

    private InputManager input;
    private float torqueInput;

	// Use this for initialization
	private void Start () {
		
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        playerbody = player.GetComponent<Rigidbody>();

		var handler = player.GetComponent<PlayerCollisionHandler> ();
		handler.OnCollisionEnterEvent += OnCollision;
		handler.OnCollisionStayEvent += OnCollision;

        sys = GetComponent<ParticleSystem>();
        startSize = sys.main.startSize.constant;
        startLifetime = sys.main.startLifetime.constant;
        startColor = sys.main.startColor.color;

        input = InputManager.Instance;

        source = GetComponent<AudioSource>();
	}

	private void FixedUpdate()
	{
		// These make the particles world-space-ish
		transform.parent = null;
		transform.localScale = Vector3.one;
		transform.parent = player.transform;
	}

	void OnCollision (Collision collision)
	{
		ContactPoint contact = collision.contacts[0];

        Vector3 vel = playerbody.velocity;
        torqueInput = input.GetTorqueAxis();

        if (vel.sqrMagnitude > minVelocity * minVelocity && Mathf.Abs(torqueInput) > 0.7f)
		{
            if (torqueInput < 0 && vel.x > 0 ||
                torqueInput > 0 && vel.x < 0 || player.Growing())
            {

                // Particle trajectory
                Vector3 direction = playerbody.velocity * inheritVelocity;

                // Randomize emission direction
                float emissionAngle = (Random.value - 0.5f) * 2f * randomnessDegrees;
                direction = Quaternion.AngleAxis(emissionAngle, Vector3.forward) * direction;

                sys.Emit(contact.point, direction, startSize * playerbody.transform.localScale.x, startLifetime, startColor);
                source.PlayOneShot(speedUpSound);
            }
			
		}
	}

}
