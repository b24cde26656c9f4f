/*
 * Reloads the current scene when an object tagged Player touches this one, either by solid
 * collision or by entering it as a trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpikeCollider : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Player")
        {

            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);

        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {

            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);

        }
    }
}
