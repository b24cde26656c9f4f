/*
 * Freezes a Rigidbody and later restores its motion. Pauze saves the velocities and sleep state
 * and makes the body kinematic, and UnPauze reverses this. The extension methods reach the
 * component through the body's GameObject, and Pauze adds the component if it is absent.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
/// <summary>
/// have at most one Pauze calls and then one UnPauze call
/// </summary>
public class RigidbodyPauzed : MonoBehaviour
{
    bool pauzed = false;
    bool kinematic = false;
    bool sleeping;
    Vector3 velocity, angularVelocity;
    Rigidbody rigid;

    void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }

    public void Pauze()
    {
        // Repeated Pauze calls are ignored, so the first snapshot survives until UnPauze.
        if (!pauzed)
        {
            kinematic = rigid.isKinematic;
            // A body that was already kinematic is only flagged as paused, so UnPauze leaves it
            // kinematic.
            if (!kinematic)
            {
                sleeping = rigid.IsSleeping();
                //the engine doesn't save these values when sleeping
                velocity = rigid.velocity;
                angularVelocity = rigid.angularVelocity;

                rigid.Sleep();
                rigid.isKinematic = true;
            }
            pauzed = true;

        }
    }

    public void UnPauze()
    {
        if (pauzed)
        {
            if (!kinematic)
            {
                // Kinematic is switched off before the velocities are restored so that they apply
                // to a dynamic body; a body that was asleep is not woken.
                rigid.isKinematic = false;
                if (!sleeping)
                    rigid.WakeUp();

                rigid.velocity = velocity;
                rigid.angularVelocity = angularVelocity;
            }
            pauzed = false;
        }

    }

}

public static class RigidbodyPauzeExtension
{
    public static void Pauze(this Rigidbody body)
    {
        RigidbodyPauzed pauzed = body.gameObject.GetComponent<RigidbodyPauzed>();
        if (pauzed == null)
        {
            pauzed = body.gameObject.AddComponent<RigidbodyPauzed>();
        }
        pauzed.Pauze();

    }

    public static void UnPauze(this Rigidbody body)
    {
        RigidbodyPauzed pauzed = body.gameObject.GetComponent<RigidbodyPauzed>();
        // Without the component nothing was paused, so nothing is added here.
        if (pauzed != null)
        {
            pauzed.UnPauze();
        }

    }

}
