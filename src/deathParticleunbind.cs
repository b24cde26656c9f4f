/*
 * On every enable, moves its object out of its parent to the scene root.
 */
using UnityEngine;

public class deathParticleUnbind : MonoBehaviour
{
    private void OnEnable()
    {
        transform.parent = null;
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
