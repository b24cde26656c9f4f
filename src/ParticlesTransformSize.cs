/*
 * Each frame, in edit mode too, sets the particle system's start size to the object's world x
 * scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticlesTransformSize : MonoBehaviour
{
    ParticleSystem.MainModule mainModule;

    void Start()
    {
        mainModule = GetComponent<ParticleSystem>().main;
    }

    void Update()
    {
        mainModule.startSize = transform.lossyScale.x;
    }
}
