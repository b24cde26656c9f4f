using UnityEngine;

[ExecuteInEditMode]
public class ParticlesTransformSize : MonoBehaviour
{
    /// <summary>
    /// The new keyword hides the inherited Component.particleSystem member.
    /// </summary>
    new ParticleSystem.MainModule particleSystem;

    void Start()
    {
        particleSystem = GetComponent<ParticleSystem>().main;
    }

    void Update()
    {
        // Only the x of world scale sets the start size; y and z are ignored.
        particleSystem.startSize = transform.lossyScale.x;
    }
}
