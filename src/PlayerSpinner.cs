/*
 * Each frame, turns the rigidbody's speed into a spinning speed: one tenth of it, capped at one.
 */
using UnityEngine;

public class PlayerSpinner : MonoBehaviour
{
    public GameObject spinner;
    private Rigidbody _rigidbody;

    private const float velocityThreshold = 2f;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        var speed = _rigidbody.velocity.magnitude;

        // Example: speed 4 gives 0.4; speed 25 gives 2.5, which is capped to 1.
        float spinningSpeed = speed / 10;

        if (spinningSpeed > 1)
        {
            spinningSpeed = 1;
        }
    }

}
