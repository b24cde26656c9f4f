/*
 * Combines the ball's control axes from every enabled ControlScheme component on this GameObject
 * into torque, scale and brake values. Awake collects the schemes and pushes the help-overlay flag
 * into them; SetInputDevices enables only the scheme at PreferredControlScheme. Each Get call sums
 * the enabled schemes and caches the result, and LateUpdate turns those caches into the Idle flag.
 * If no instance exists, Instance creates a GameObject carrying a StandardControlScheme and an
 * InputManager.
 */
using UnityEngine;

namespace iO {
    //Since Unity's input values are scrictly 1, 0, or -1
    //This class provides some compatibility for controllers and other input methods

    public class InputManager : MonoBehaviour {

        public int PreferredControlScheme = 0;

        [SerializeField]
        public ControlScheme[] currentControlSchemes;


        private float cachedTorque = 0f;
        private float cachedScale = 0f;
        private float cachedBrake = 0f;
        private bool freshInput = false;


        private static InputManager instance;
        public static InputManager Instance {
            get {
                AssertExistence();
                return instance;
            }
        }

        // Enables the preferred control scheme and disables the rest.
        public void SetInputDevices() {
            for (int i = 0; i < currentControlSchemes.Length; i++) {
                // Exactly one scheme stays enabled, or none if the index is out of range.
                currentControlSchemes[i].enabled = i == PreferredControlScheme;
            }
        }

        private static void AssertExistence() {
            if (instance == null) {
                GameObject newObject = new GameObject();
                newObject.AddComponent<StandardControlScheme>();
                // AddComponent on an active object runs Awake at once, so instance is set and the
                // StandardControlScheme added just before is collected.
                instance = newObject.AddComponent<InputManager>();
                instance.name = typeof(InputManager).Name;
            }
        }

        private void Awake() {
            if (instance != null) {
                Debug.LogError("Multiple InputManagers present in the scene!", this);
            }
            instance = this;
            // Replaces any inspector-assigned array with this object's own components, so schemes
            // must live on the same GameObject.
            currentControlSchemes = GetComponents<ControlScheme>();
            // Reapplies the stored flag so every collected scheme starts with the same overlay
            // setting.
            ShowHelpOverlay = showHelpOverlay;
            foreach (ControlScheme scheme in currentControlSchemes) {
                if (scheme is TouchButtons) {
                }
            }
        }

        private void LateUpdate() {
            // The caches hold whatever the last Get calls returned; if nothing reads an axis, its
            // previous value carries over.
            freshInput = !Mathf.Approximately(cachedTorque, 0) ||
                         !Mathf.Approximately(cachedScale, 0) ||
                         !Mathf.Approximately(cachedBrake, 0);
        }

        // Returns -1 to 1, a descent value for the torque
        // of the ball, used to apply forces accordingly
        public float GetTorqueAxis() {
            float torqueResult = 0f;
            foreach (ControlScheme scheme in currentControlSchemes) {
                if (scheme.enabled) {
                    torqueResult += scheme.GetTorqueAxis();
                }
            }
            // Only torque is clamped. Example: two schemes reporting 0.8 sum to 1.6, which returns
            // 1. Scale and brake sums are not clamped.
            if (torqueResult > 1) {
                torqueResult = 1;
            } else if (torqueResult < -1) {
                torqueResult = -1;
            }
            cachedTorque = torqueResult;
            return torqueResult;
        }

        // Returns a value for the scale
        // of the ball, used to expand or inwardly compress the
        // ball if needed. Useful for scene considerations and
        // obstacle avoidance.
        public float GetScaleAxis() {
            float scaleResult = 0f;
            foreach (ControlScheme scheme in currentControlSchemes) {
                if (scheme.enabled) {
                    scaleResult += scheme.GetScaleAxis();
                }
            }
            cachedScale = scaleResult;
            return scaleResult;
        }

        public float GetBrakeAxis() {
            float brakeResult = 0f;
            foreach (ControlScheme scheme in currentControlSchemes) {
                if (scheme.enabled) {
                    brakeResult += scheme.GetBrakeAxis();
                }
            }
            cachedBrake = brakeResult;
            return brakeResult;
        }

        public bool ShowHelpOverlay {
            get { return showHelpOverlay; }
            set {
                showHelpOverlay = value;
                // Setting the flag copies it to every collected scheme, enabled or not.
                foreach (ControlScheme scheme in currentControlSchemes) {
                    scheme.showHelpOverlay = value;
                }
            }
        }
        private bool showHelpOverlay = false;

        /// <summary>
        /// True when all three cached axes were near zero at the last LateUpdate.
        /// </summary>
        public bool Idle { get { return !freshInput; } }

        /// <summary>
        /// Calls GetScaleAxis, so reading this also refreshes cachedScale.
        /// </summary>
        public bool IdleScale { get { return Mathf.Approximately(GetScaleAxis(), 0); } }
    }
}
