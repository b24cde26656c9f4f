/*
 * Sits on the player, relays its collision enter, stay and exit callbacks as events, and plays
 * impact sounds by the other object's name. Each physics step, it compares the current velocity
 * direction with a decaying sum of past velocities, and it asks the camera shaker to shake when
 * the direction turns sharply while the ball is large enough.
 */
using UnityEngine;

public class PlayerCollisionHandler : MonoBehaviour
{
    public delegate void CollisionDelegate(Collision collision);
    public event CollisionDelegate OnCollisionEnterEvent;
    public event CollisionDelegate OnCollisionStayEvent;
    public event CollisionDelegate OnCollisionExitEvent;
    private  const float shakeAmount = 0f;
    private const float shakeScaleThreshold = 0.1f;
    private const float shakeVelocityThreshold = 0.2f;
    private const float collisionDirectionThreshold = 0.5f;
    private float difference;
    private float volume;
    private float maxVelocity;
    private const string lineName = "Line";
    private const string ballName = "Ball light";
    private const string transporterName = "Transporter Thingy";
    private Vector3 weightedAverageVelocity = Vector3.zero;
    private bool collisionWithObject = false;
    private Player player;
    private CameraShaker camshaker;
    private Rigidbody body3d;
   

    void Start()
    {
        player = GetComponent<Player>();
        camshaker = Camera.main.GetComponent<CameraShaker>();
        // Player.MaxVelocity returns a field initializer, so the Start order of the two components
        // does not matter: this is 60 × 1.2 = 72.
        maxVelocity = player.MaxVelocity * 1.2f;
        body3d = GetComponent<Rigidbody>();


    }

    void FixedUpdate()
    {
        // for the shaking
        float x = Vector3.Dot(weightedAverageVelocity.normalized, body3d.velocity.normalized);
        // A dot product below 0.5 means the heading turned by more than 60° from the recent
        // average; Scale must also exceed 0.1.
        if (x < collisionDirectionThreshold && player.Scale > shakeScaleThreshold)
        {
            // cameraShake
            camshaker.Shake(player.Scale * shakeAmount * body3d.velocity.magnitude);
        }
        // Each step scales the sum by 0.9 and adds the new velocity. A constant velocity v settles
        // at 10v, and only its direction is used.
        weightedAverageVelocity = weightedAverageVelocity * 0.9f + body3d.velocity;
    }

    void OnCollisionEnter(Collision collision)
    {

        CollisionSound(collision);

        if (OnCollisionEnterEvent != null)
        {
            OnCollisionEnterEvent(collision);
        }
    }

    void OnCollisionStay(Collision collision)
    {

        if (OnCollisionStayEvent != null)
        {
            OnCollisionStayEvent(collision);
        }

    }

    void OnCollisionExit(Collision collision)
    {
        if (OnCollisionExitEvent != null)
        {
            OnCollisionExitEvent(collision);
        }
    }

    // post: return the difference between the velocity and the direction of that containt point value is zero when 
    // the contact point is not facing the velocity
    private float GetCollisionVelocity(Collision collision)
    {
        Vector3 point = Vector3.zero;
        if (collision.contacts.Length > 0)
        {
            int i = 0;
            for (; i < collision.contacts.Length; i++)
            {
                point += collision.contacts[i].point;
            }
            // The average contact point is used as the single impact location.
            point = point / i;

        }

        Vector3 contactDirection = point - transform.position;
        contactDirection.Normalize();
        // Gives the speed component along the direction to the impact: 10 m/s straight into a
        // contact gives 10, and moving past it sideways gives 0.
        return Mathf.Abs(-Vector3.Dot(contactDirection, body3d.velocity));
    }

    private void CollisionSound(Collision opponent)
    {

        // Only objects named exactly Ball light or Line make a sound here.
        switch (opponent.gameObject.name)
        {
            case ballName:
                if (SFXManager.Instance != null)
                {
                    SFXManager.Instance.PlayOneTime("BallT");
                }
                break;

            case lineName:
                difference = GetCollisionVelocity(opponent);
                // The Lerp clamps the impact speed to 0..72, and dividing by 100 gives the volume:
                // 36 m/s gives 0.36, and anything above 72 gives 0.72.
                volume = Mathf.Lerp(0f, maxVelocity, difference / maxVelocity) / 100f;
                if (SFXManager.Instance != null)
                {
                    SFXManager.Instance.PlayOneTime("Bounce", volume, 1f);
                }
                break;
        }
    }

}
