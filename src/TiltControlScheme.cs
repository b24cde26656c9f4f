/*
 * Steers from the gyroscope's gravity vector. The axes are remapped for the last recognised
 * orientation, x is multiplied by sensitivity, and the result is dead-zoned to give torque.
 * Touches then override it: a touch on the left half brakes, and a touch on the right half sets
 * scale. OnEnable turns the gyro on and OnDisable turns it off. OnGUI can also show the raw
 * values.
 */
using UnityEngine;

public class TiltControlScheme : ControlScheme
{
    public float deadZone = 0.2f;

    // sensitivity needs to be calibrated for device, and of course set by user
    public float sensitivity = 5f;

    public bool debug = false;
    /// <summary>
    /// Screen rectangle for the debug text box, in GUI coordinates.
    /// </summary>
    public Rect debugRect = new Rect(100, 100, 400, 400);

    private float torque = 0;
    private float scale = 0;
    private float brake = 0;

    /// <summary>
    /// Last orientation the axis remap understands; it is read by TransformGyroToWorld.
    /// </summary>
    private DeviceOrientation currentOrientation;

    public override float GetTorqueAxis()
    {
        return torque;
    }

    public override float GetScaleAxis()
    {
        return scale;
    }

    public override float GetBrakeAxis()
    {
        return brake;
    }

    public override void Update()
    {
        // Only these three orientations are stored, so portrait, face-down or unknown readings
        // keep the previous mapping.
        if (Input.deviceOrientation == DeviceOrientation.FaceUp ||
            Input.deviceOrientation == DeviceOrientation.LandscapeLeft ||
            Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            currentOrientation = Input.deviceOrientation;
        }

        Vector3 worldGravity = TransformGyroToWorld(Input.gyro.gravity);

        // Not clamped: with sensitivity 5, gravity.x 0.1 gives 0.5, and gravity.x 0.03 gives 0.15,
        // which the dead zone turns to 0.
        torque = Adjust(CalcTorque(worldGravity));
        scale = 0;
        brake = 0;

        // Touch y is bottom-origin, so the lower right quarter gives -1 and the upper right
        // quarter gives +1. Any left-half touch zeros torque and sets brake. Among several
        // right-half touches, the last one in the array sets scale.
        foreach (Touch t in Input.touches)
        {
            if (t.position.x < Screen.width / 2)
            {
                torque = 0;
                brake = 1;
            }
            else if (t.position.y < Screen.height / 2)
            {
                scale = -1;
            }
            else
            {
                scale = 1;
            }
        }
    }

    private void OnGUI()
    {
        DrawHelpOverlay();
        if (debug)
        {
            Vector3 gyroGravity = Input.gyro.gravity;
            Vector3 worldGravity = TransformGyroToWorld(gyroGravity);

            // Builds one line per value for the debug box: gyro support, update interval, raw
            // gravity, remapped gravity, then torque, scale and brake.
            string d = string.Empty;
            d += "gyro support:  " + SystemInfo.supportsGyroscope + System.Environment.NewLine;
            d += "gyro interval: " + Input.gyro.updateInterval + System.Environment.NewLine;
            d += "gravity: " + System.Environment.NewLine;
            d += gyroGravity.x + System.Environment.NewLine;
            d += gyroGravity.y + System.Environment.NewLine;
            d += gyroGravity.z + System.Environment.NewLine;

            d += "transformed: " + System.Environment.NewLine;
            d += worldGravity.x + System.Environment.NewLine;
            d += worldGravity.y + System.Environment.NewLine;
            d += worldGravity.z + System.Environment.NewLine;

            d += "results: " + System.Environment.NewLine;
            d += torque + System.Environment.NewLine;
            d += scale + System.Environment.NewLine;
            d += brake;

            GUI.Box(debugRect, d);
        }
    }

    private Vector3 TransformGyroToWorld(Vector3 input)
    {
        // transform gravity(world) axis to account for orientation setting - guessing at the axis to use according to testing
        Vector3 v = Vector3.zero;
        // Each case reorders and negates the gyro axes for that orientation. Any other stored
        // orientation leaves v at zero, so torque stays 0.
        switch (currentOrientation)
        {
            case DeviceOrientation.FaceUp:
                v.x = -input.y;
                v.y = input.z;
                v.z = input.x;
                break;

            case DeviceOrientation.LandscapeLeft:
                v.x = -input.y;
                v.y = input.x;
                v.z = -input.z;
                break;
            case DeviceOrientation.LandscapeRight:
                v.x = -input.y;
                v.y = -input.x;
                v.z = -input.z;
                break;
        }

        return v;
    }

    private float CalcTorque(Vector3 gravity)
    {
        return gravity.x * sensitivity;
    }

    private float CalcScale(Vector3 gravity)
    {
        return gravity.z * sensitivity;
    }

    private float Adjust(float value)
    {
        // Zeroes small values without rescaling, so 0.19 becomes 0 and 0.25 stays 0.25.
        if(Mathf.Abs(value) < deadZone)
        {
            value = 0;
        }

        return value;
    }

    private void Start()
    {
        OnEnable();
    }

    private void OnEnable()
    {
        Input.gyro.enabled = true;
        // This reads the orientation as is, so an unsupported one gives a zero vector until Update
        // sees one of the three it stores.
        currentOrientation = Input.deviceOrientation;
    }

    private void OnDisable()
    {
        Input.gyro.enabled = false;
    }
}
