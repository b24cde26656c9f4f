/*
 * Kills any Player that enters or hits this object.
 */
using UnityEngine;

public class Vangnet : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        Player player = other.GetComponent<Player>();

        if (player != null)
        {
            player.Die();
        }
        else
        {
        }
    }

    void OnCollisionEnter(Collision col)
    {
        Player player = col.gameObject.GetComponent<Player>();
        if (player != null)
        {
            player.Die();
        }
        else if (gameObject.name.Contains("Vangnet") || gameObject.name.Contains("vangnet"))
        {
            // Reached for non-player hits when this object's name contains either spelling; the
            // two colliders then stop colliding.
            Physics.IgnoreCollision(col.collider, GetComponent<Collider>());
        }
    }
}
