/*
 * Tracks whether any attached controller's name contains one of the configured substrings,
 * counting the attaches and detaches that InControl reports. The first instance survives scene
 * loads; any later instance destroys its own component.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchControlLimiter : MonoBehaviour {

    #region private vars

    private bool isUsingController = false;
    private int limitedControllers = 0;

    [Tooltip("Not case-sensitive")]
    public List<string> ControllersToLimit;

    #endregion

    #region properties
    static TouchControlLimiter _instance;
    public static TouchControlLimiter Instance {
        get { return _instance; }
    }
    public bool IsUsingController {
        get { return isUsingController; }
    }

    #endregion

    #region methods

    void Awake() {
        if (_instance == null) {
            _instance = this;
        } else {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this);
        InControl.InputManager.OnDeviceAttached += OnDeviceAttached;
        InControl.InputManager.OnDeviceDetached += OnDeviceDetached;
    }

    void OnDeviceAttached(InControl.InputDevice device) {
        foreach (string item in ControllersToLimit) {
            // Case-insensitive substring test. A device matching several entries is counted once
            // per matching entry, and a detach decrements once per match as well, so the count
            // stays balanced.
            if (device.Name.ToLower().Contains(item.ToLower())) {
                limitedControllers++;
                isUsingController = true;
            }
        }
    }

    void OnDeviceDetached(InControl.InputDevice device) {
        foreach (string item in ControllersToLimit) {
            if (device.Name.ToLower().Contains(item.ToLower())) {
                // IsUsingController stays true until the count drops back to zero.
                isUsingController = --limitedControllers > 0;
            }
        }
    }

    #endregion

}
