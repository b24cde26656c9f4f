/*
 * Makes an object trail its parent Rigidbody like a damped spring. It keeps its own world position
 * and velocity, pulls toward the parent each physics step, and never lags more than maxDistance
 * behind.
 */
using UnityEngine;

public class PlayerBounceThingy : MonoBehaviour
{
    public Rigidbody parent;
    public bool fixedRotation = true;
    public float springConstant = 5f;
    public float friction = 0.1f;
    public float maxDistance = 2.5f;
    private Vector3 position;
    private Vector3 velocity;
    private Vector3 acceleration;
    private Quaternion targetRotation;

    // Use this for initialization
    // reset initial values
    public void Start()
    {
        // Public so Teleport can reset the tracked state to the current position.
        position = transform.position;
        targetRotation = transform.rotation;
        acceleration = velocity = Vector3.zero;
    }

    void FixedUpdate()
    {
        if (fixedRotation)
        {
            transform.rotation = targetRotation;
        }
        if (parent == null)
        {
            Debug.Log("PlayerBounceThingy: parent is null");
        }
        Vector3 parentPosition = parent.transform.position;

        Vector3 delta = (parentPosition - position);
        // Snaps the lag back to maxDistance along the same direction: a lag of 3 becomes 2.5.
        if (delta.magnitude > maxDistance)// distance limit
        {
            delta = delta.normalized * maxDistance;
            position = parentPosition - delta;
        }
        velocity = (1 - friction) * velocity;//friction
        acceleration = springConstant * delta;
        velocity += acceleration * Time.fixedDeltaTime;
        // With a lag of 1, k = 5 and a 0.02 s step, velocity gains 0.1 before friction.
        position += velocity;
        transform.position = position;
    }

}
