using UnityEngine;

/// <summary>
/// Make sure particles have local simulation, locking rotation when the object rotates.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(ParticleSystem))]
public class RotateParticles : MonoBehaviour
{
    void Start()
    {
        // Needs a parent. Its rotation is read once at Start, so later parent rotation is not
        // followed.
        var euler = -transform.parent.rotation.eulerAngles.z;

        var sys = GetComponent<ParticleSystem>();
        var main = sys.main;
        // apply, also require a negative because the particles system use clockwise rotation
        main.startRotation = euler * Mathf.Deg2Rad;
    }
}
