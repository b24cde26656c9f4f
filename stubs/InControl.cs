// Stand-in for the InControl input plug-in: a list of attached input devices, the active one,
// and the attach/detach/active-changed events. No pad hardware is read; the host attaches pads
// and sets their control values. The scene's InControlManager attaches a device for each of the
// game's keyboard profiles and drives it from UnityEngine.Input's keys.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// One analog or digital input. The host sets the value; a control counts as pressed when
    /// the magnitude of its value is above PressThreshold.
    /// </summary>
    public class InputControl
    {
        public const float PressThreshold = 0.5f;

        private float value;
        private readonly Func<float> source;

        public InputControl()
        {
        }

        // A control whose value is computed from another control (e.g. Direction.Left).
        internal InputControl(Func<float> source)
        {
            this.source = source;
        }

        public float Value
        {
            get { return source != null ? source() : value; }
        }

        public bool IsPressed
        {
            get { return Math.Abs(Value) > PressThreshold; }
        }

        /// <summary>Host side: sets the control's value.</summary>
        public void SetValue(float newValue)
        {
            if (source != null)
            {
                throw new InvalidOperationException("This control is derived from another control; set that one instead.");
            }
            value = newValue;
        }

        public static implicit operator float(InputControl control)
        {
            return control == null ? 0f : control.Value;
        }

        public static implicit operator bool(InputControl control)
        {
            return control != null && control.IsPressed;
        }
    }

    /// <summary>
    /// A two-axis input (stick or d-pad). Y is positive upwards. Left/Right/Up/Down are read-only
    /// controls holding the positive part of the matching axis direction.
    /// </summary>
    public class TwoAxisInputControl
    {
        public TwoAxisInputControl()
        {
            Left = new InputControl(() => Math.Max(-X, 0f));
            Right = new InputControl(() => Math.Max(X, 0f));
            Up = new InputControl(() => Math.Max(Y, 0f));
            Down = new InputControl(() => Math.Max(-Y, 0f));
        }

        public float X { get; private set; }
        public float Y { get; private set; }

        public InputControl Left { get; private set; }
        public InputControl Right { get; private set; }
        public InputControl Up { get; private set; }
        public InputControl Down { get; private set; }

        /// <summary>Host side: sets both axes.</summary>
        public void SetValue(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>The controls a key can drive.</summary>
    public enum InputControlType { DPadLeft, DPadRight, DPadUp, DPadDown }

    /// <summary>One key of a profile and the control it drives.</summary>
    public struct KeyMapping
    {
        public KeyCode Key;
        public InputControlType Target;

        public KeyMapping(KeyCode key, InputControlType target)
        {
            Key = key;
            Target = target;
        }
    }

    /// <summary>A game's device profile: the device's name and which key drives which control.</summary>
    public abstract class CustomInputDeviceProfile
    {
        public string Name { get; protected set; }
        public KeyMapping[] KeyMappings { get; protected set; }
    }

    public class InputDevice
    {
        /// <summary>The active device while no device is attached.</summary>
        public static readonly InputDevice Null = new InputDevice("None");

        private readonly CustomInputDeviceProfile profile;

        /// <summary>A device driven by a profile's keys.</summary>
        public InputDevice(CustomInputDeviceProfile profile) : this(profile.Name)
        {
            this.profile = profile;
        }

        public InputDevice(string name)
        {
            Name = name;
            Action1 = new InputControl();
            Action2 = new InputControl();
            Action3 = new InputControl();
            Action4 = new InputControl();
            LeftTrigger = new InputControl();
            RightTrigger = new InputControl();
            LeftStickY = new InputControl();
            RightStickY = new InputControl();
            DPadY = new InputControl();
            Direction = new TwoAxisInputControl();
        }

        public string Name { get; private set; }

        public InputControl Action1 { get; private set; }
        public InputControl Action2 { get; private set; }
        public InputControl Action3 { get; private set; }
        public InputControl Action4 { get; private set; }
        public InputControl LeftTrigger { get; private set; }
        public InputControl RightTrigger { get; private set; }
        public InputControl LeftStickY { get; private set; }
        public InputControl RightStickY { get; private set; }
        public InputControl DPadY { get; private set; }
        public TwoAxisInputControl Direction { get; private set; }

        /// <summary>
        /// Sets the controls from the profile's keys held this frame (a DPad key drives Direction
        /// and DPadY); true when one of the keys went down this frame.
        /// </summary>
        internal bool UpdateFromKeys()
        {
            float x = 0f, y = 0f;
            bool pressed = false;
            foreach (KeyMapping mapping in profile.KeyMappings)
            {
                pressed |= Input.GetKeyDown(mapping.Key);
                if (!Input.GetKey(mapping.Key))
                {
                    continue;
                }
                switch (mapping.Target)
                {
                    case InputControlType.DPadLeft: x -= 1f; break;
                    case InputControlType.DPadRight: x += 1f; break;
                    case InputControlType.DPadUp: y += 1f; break;
                    case InputControlType.DPadDown: y -= 1f; break;
                }
            }
            Direction.SetValue(x, y);
            DPadY.SetValue(y);
            return pressed;
        }
    }

    /// <summary>
    /// The scene's input manager object: kept across loads; at start it attaches a device for each
    /// of the game's profiles, and each frame it reads their keys. A press of a profile's key makes
    /// its device the active one, as input on a pad does.
    /// </summary>
    public class InControlManager : MonoBehaviour
    {
        public List<CustomInputDeviceProfile> customProfiles = new List<CustomInputDeviceProfile>();

        private readonly List<InputDevice> profileDevices = new List<InputDevice>();

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            foreach (CustomInputDeviceProfile profile in customProfiles)
            {
                InputDevice device = new InputDevice(profile);
                profileDevices.Add(device);
                InputManager.AttachDevice(device);
            }
        }

        void Update()
        {
            foreach (InputDevice device in profileDevices)
            {
                if (device.UpdateFromKeys())
                {
                    InputManager.SetActiveDevice(device);
                }
            }
        }
    }

    public static class InputManager
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();
        private static InputDevice activeDevice = InputDevice.Null;

        public static event Action<InputDevice> OnActiveDeviceChanged;
        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;

        /// <summary>The attached devices.</summary>
        public static IList<InputDevice> Devices
        {
            get { return devices.AsReadOnly(); }
        }

        /// <summary>Host side: forgets every device and listener (a fresh start).</summary>
        public static void Reset()
        {
            devices.Clear();
            activeDevice = InputDevice.Null;
            OnActiveDeviceChanged = null;
            OnDeviceAttached = null;
            OnDeviceDetached = null;
        }

        /// <summary>The active device; InputDevice.Null (named "None") while nothing is attached.</summary>
        public static InputDevice ActiveDevice
        {
            get { return activeDevice; }
        }

        /// <summary>
        /// Attaches a device (raises OnDeviceAttached); it becomes the active device only through
        /// SetActiveDevice. Attaching an attached device does nothing.
        /// </summary>
        public static void AttachDevice(InputDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            if (!devices.Contains(device))
            {
                devices.Add(device);
                if (OnDeviceAttached != null)
                {
                    OnDeviceAttached(device);
                }
            }
        }

        /// <summary>
        /// Host side: detaches a device (raises OnDeviceDetached). If it was the active device,
        /// the most recently attached remaining device (or InputDevice.Null) becomes active and
        /// OnActiveDeviceChanged is raised. Detaching a device that is not attached does nothing.
        /// </summary>
        public static void DetachDevice(InputDevice device)
        {
            if (device == null || !devices.Remove(device))
            {
                return;
            }
            if (OnDeviceDetached != null)
            {
                OnDeviceDetached(device);
            }
            if (activeDevice == device)
            {
                SetActiveDevice(devices.Count > 0 ? devices[devices.Count - 1] : InputDevice.Null);
            }
        }

        /// <summary>
        /// Host side: makes an attached device (or InputDevice.Null / null for none) the active
        /// device; raises OnActiveDeviceChanged when the active device changes.
        /// </summary>
        public static void SetActiveDevice(InputDevice device)
        {
            if (device == null)
            {
                device = InputDevice.Null;
            }
            if (device != InputDevice.Null && !devices.Contains(device))
            {
                throw new ArgumentException("Device '" + device.Name + "' is not attached.", "device");
            }
            if (device == activeDevice)
            {
                return;
            }
            activeDevice = device;
            if (OnActiveDeviceChanged != null)
            {
                OnActiveDeviceChanged(device);
            }
        }
    }
}
