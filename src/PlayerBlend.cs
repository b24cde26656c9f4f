/*
 * Each frame, copies one chosen Player value into a material's _BlendWeight property, letting
 * visuals react to speed, spin, size or input.
 */
using UnityEngine;
using System.Reflection;

public class PlayerBlend : MonoBehaviour
{
    // PUBLIC VARIABLES
    public Player player;
    public Player.PlayerProperty input;

    // PRIVATE VARIABLES
    private PropertyInfo prop;
    private Material mat;

    // UNITY INTERFACE
    void Awake()
    {
        // Renderer.material gives this renderer its own material instance, so the blend weight
        // affects only this object.
        mat = GetComponent<Renderer>().material;
    }

    void Update()
    {
        float value = 0;
        switch (input)
        {
            case Player.PlayerProperty.AngularVelocity:
                value = player.AngularVelocity;
                break;
            case Player.PlayerProperty.BrakeInput:
                value = player.BrakeInput;
                break;
            case Player.PlayerProperty.Scale:
                value = player.Scale;
                break;
            case Player.PlayerProperty.ScaleInput:
                value = player.ScaleInput;
                break;
            case Player.PlayerProperty.TorqueInput:
                value = player.TorqueInput;
                break;
            case Player.PlayerProperty.Velocity:
                value = player.Velocity;
                break;
        }
        // The absolute value maps signed inputs such as -1 torque to the same weight as +1.
        mat.SetFloat("_BlendWeight", Mathf.Abs(value));
    }
}
