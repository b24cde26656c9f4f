/*
 * Turns the player's motion into sound each physics step: a roll loop while spinning, a chime for
 * every full turn, and start/loop/stop sounds for growing and shrinking. Everything stops once the
 * player has ended or died.
 */
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{
    // Use this for initialization
    private SFXManager sfx;
    private Player player;
    private Rigidbody playerRigid;
    private float angle;
    private bool shrinkActive;
    private bool growActive;

    void Start()
    {
        angle = 0;
        if (SFXManager.Instance != null)
        {
            sfx = SFXManager.Instance;
        }

        player = GetComponent<Player>();
        playerRigid = player.GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Stopping first and returning keeps loops from restarting after death or the level end.
        if (player.ended || player.Died)
        {
            StopPlayerSounds();

            return;
        }


        float angularVelocity = player.AngularVelocity;

        RotationSound(playerRigid.angularVelocity.z);

        // 0.01 of the 30 rad/s normalization is 0.3 rad/s, the threshold below which rolling is
        // silent.
        if (angularVelocity < 0.01)
        {
            StopRollSound();
        }
        else
        {
            sfx.PlayRollSoundsInOrder("rollStart", "rollLoop");
        }
        GrowSounds(player);
    }

    private void StopPlayerSounds()
    {
        StopRollSound();
        sfx.StopSound("growLoop");
        sfx.StopSound("shrinkLoop");
    }
    private void StopRollSound()
    {
        sfx.StopRollSound();
    }



    private void GrowSound(Player player)
    {

        if (player.Growing())
        {
            growActive = true;

            // The loop is requested only below a width of 4.9, just under MaxScale. growActive is
            // still set, so the stop sound plays later.
            if (player.ScaleForSound < 4.9)
            {
                sfx.PlaySoundsInOrder("startGrow", "growLoop");
            }
        }

        // Fires once on the first step after growing ends, then clears the flag.
        if (!player.Growing() && growActive)
        {
            sfx.PlayOneTime("stopGrow");
            sfx.StopSound("growLoop");
            growActive = false;
        }



    }

    private void ShrinkSound(Player player)
    {


        if (player.Shrinking())
        {
            shrinkActive = true;

            // Mirrors the grow case, with 0.6 as the threshold just above MinScale.
            if (player.ScaleForSound > 0.6)
            {
                sfx.PlaySoundsInOrder("startShrink", "shrinkLoop");
            }
        }

        if (!player.Shrinking() && shrinkActive)
        {
            sfx.PlayOneTime("stopShrink");
            sfx.StopSound("shrinkLoop");
            shrinkActive = false;
        }

    }

    void GrowSounds(Player player)
    {


        GrowSound(player);
        ShrinkSound(player);
    }

    public void RotationSound(float rotation)
    {
        // 57.29578 is 180/π, converting rad/s to deg/s. At 10 rad/s and a 0.02 s step, the angle
        // advances 11.46° per step, so the chime sounds about every 31 steps, and the remainder
        // carries over.
        rotation = 57.29578f * rotation;
        angle += rotation * Time.fixedDeltaTime;
        if (angle >= 360)
        {
            angle = angle - 360;
            sfx.PlayOneTime("360sound");
        }
        if (angle <= -360)
        {
            angle = angle + 360;
            sfx.PlayOneTime("360sound");
        }
    }

}
