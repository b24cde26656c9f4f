/*
 * Trigger volume that puts a temporary scale limit on a Player while it is inside and removes the
 * limit when it leaves.
 */
using UnityEngine;

public class LimitPlayerSizeTrigger : MonoBehaviour
{
    public float maxScale = 1.0f;

    float maxScaleOverride = 1.48f;

    void OnTriggerEnter(Collider collider)
    {
        // Finds the Player on the entering collider's object or on any of its children.
        Player player = collider.GetComponentInChildren<Player>();
       
        if (player != null)
            player.SetTempScaleLimit(maxScaleOverride);
    }

    void OnTriggerExit(Collider collider)
    {
        Player player = collider.GetComponentInChildren<Player>();

        if (player != null)
            player.RemoveTempScaleLimit();
    }
}
