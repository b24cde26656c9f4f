/*
 * Turns emission of the listed particle systems on above a speed threshold, and keeps it on while
 * the player is dying.
 */
using UnityEngine;

public class PlayerParticleTrails : MonoBehaviour
{
    public ParticleSystem[] particleSystems;

    private Rigidbody _rigidbody;
    private Player player;

    // the velocity where the particles start emitting
    private const float velocityThreshold = 2f;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        player = GetComponent<Player>();
    }

    private void Update()
    {
        var speed = _rigidbody.velocity.magnitude;

        // Example: speed 1.5 disables emission and 2.5 enables it; exactly 2 counts as below.
        bool enableEmission = speed > velocityThreshold;

        if (player.dying)
        {
            enableEmission = true;
        }

        foreach (var system in particleSystems)
        {
            var emissionModule = system.emission;
            emissionModule.enabled = enableEmission;
        }

    }

}
