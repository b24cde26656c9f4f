/*
 * Runs the in-level pause and restart controls: the on-screen buttons, the R key, the controller Y
 * button, and the level-completed hook. A button press passes a rate limit and plays a sound, then
 * toggles pause or reloads the current level through LevelManager. The pause and restart buttons
 * are shown only when TouchControlLimiter reports no limited controller and the level is not
 * paused. This visibility is checked again whenever InControl reports a device change or detach.
 * Start relies on LevelManager and TouchControlLimiter instances already existing.
 */
using UnityEngine;

public class InGameButtons : MonoBehaviour {
    public Camera backgroundCamera;
    public InGamePauzedMenu inGamePauzedMenu;
    public InGameCompletedMenu inGameCompletedMenu;
    public UIButton pauzeButton;
    public UIButton restartButton;
    public TouchButtons touchButtons;

    private float timeStampPauze = 0f;
    private float timeStampRestart = 0f;

    /// <summary>
    /// Presses allowed per second; 1.8 means a press within about 0.56 seconds (1/1.8) of the last
    /// accepted one is ignored.
    /// </summary>
    private float maxPauzePerSecond = 1.8f;
    private float maxRestartPerSecond = 1.8f;

    // Use this for initialization
    private void Start() {
        // The button handlers ignore their bool argument and rely on the rate limit.
        UIEventListener.Get(pauzeButton.gameObject).onPress = OnPauze;
        UIEventListener.Get(restartButton.gameObject).onPress = OnRestart;
        LevelManager.Instance.Completed += OnCompleted;

        InControl.InputManager.OnActiveDeviceChanged += OnActiveDeviceChanged;
        InControl.InputManager.OnDeviceDetached += OnActiveDeviceChanged;
        // Called once with null to set button visibility for the starting state; the device
        // argument is not used.
        OnActiveDeviceChanged(null);
    }

    private void OnDestroy() {
        InControl.InputManager.OnActiveDeviceChanged -= OnActiveDeviceChanged;
        InControl.InputManager.OnDeviceDetached -= OnActiveDeviceChanged;
    }

    // Update is called once per frame
    private void Update() {
        // Keyboard and controller restarts bypass the rate limit that the touch button applies.
        if (Input.GetKeyDown(KeyCode.R) || Input.GetKeyDown(KeyCode.Joystick1Button3) || ControllerInputMapper.GetYButton()) {
            OnRestart();
        }
    }

    private void OnActiveDeviceChanged(InControl.InputDevice device) {
        if (!TouchControlLimiter.Instance.IsUsingController && !LevelManager.Instance.IsLevelPauzed) {
            pauzeButton.gameObject.SetActive(true);
            restartButton.gameObject.SetActive(true);
        } else {
            pauzeButton.gameObject.SetActive(false);
            restartButton.gameObject.SetActive(false);
        }
    }

    private void OnPauze(GameObject obj, bool unused = true) {
        // Uses real time, which does not depend on Time.timeScale, and accepts the press only if
        // more than 1/maxPauzePerSecond seconds have passed since the last toggle.
        if (timeStampPauze < Time.realtimeSinceStartup - 1f / maxPauzePerSecond) {
            if (SFXManager.Instance != null) {
                SFXManager.Instance.PlayOneTime("Pause");
            }
            OnPauze();
        }
    }

    private void OnPauze() {
        // The paused menu and touch input are always switched opposite to each other.
        if (LevelManager.Instance.IsLevelPauzed) {
            inGamePauzedMenu.Disable();
            UnPauzeGame();
            touchButtons.enabled = true;
        } else {
            inGamePauzedMenu.Enable();
            PauzeGame();
            touchButtons.enabled = false;
        }
        timeStampPauze = Time.realtimeSinceStartup;
    }

    private void OnRestart() {
        if (LevelManager.Instance.IsLevelPauzed) {
            inGamePauzedMenu.Disable();
            UnPauzeGame();
        }
        // The game is unpaused before the current level reloads, so the reloaded level does not
        // start in the paused state.
        LevelManager.Instance.LoadLevel(LevelManager.Instance.CurrentLevel);
        timeStampRestart = Time.realtimeSinceStartup;
        Debug.LogWarning("touch " + (!TouchControlLimiter.Instance.IsUsingController));
        if (!TouchControlLimiter.Instance.IsUsingController) {
            pauzeButton.gameObject.SetActive(true);
            restartButton.gameObject.SetActive(true);
            touchButtons.enabled = true;
        } else {
            pauzeButton.gameObject.SetActive(false);
            restartButton.gameObject.SetActive(false);
            touchButtons.enabled = false;
        }
    }

    private void OnRestart(GameObject obj, bool unused = true) {
        // Same rate limit as pause, but with its own timestamp.
        if (timeStampRestart < Time.realtimeSinceStartup - 1f / maxRestartPerSecond) {
            if (SFXManager.Instance != null) {
                SFXManager.Instance.PlayOneTime("Pause");
            }
            OnRestart();
        }
    }

    public void Enable() {
        NGUITools.SetActive(this.gameObject, true);
        touchButtons.enabled = true;
    }

    public void Disable() {
        NGUITools.SetActive(this.gameObject, false);
        touchButtons.enabled = false;
    }

    private void OnCompleted() {
        // Completion marks the level paused, shows the completed menu, and hides these controls
        // along with touch input.
        LevelManager.Instance.IsLevelPauzed = true;
        inGameCompletedMenu.Enable();
        Disable();
    }

    private void OnCancel() {
        // Routes through the rate-limited pause handler, so cancel toggles pause the same way the
        // button does.
        OnPauze(this.gameObject, true);
    }

    public void PauzeGame() {
        LevelManager.Instance.IsLevelPauzed = true;
        pauzeButton.gameObject.SetActive(false);
        restartButton.gameObject.SetActive(false);
    }

    public void UnPauzeGame() {
        LevelManager.Instance.IsLevelPauzed = false;
        // Unpausing also disables backgroundCamera; PauzeGame leaves that camera unchanged.
        backgroundCamera.enabled = false;
        if (!TouchControlLimiter.Instance.IsUsingController) {
            pauzeButton.gameObject.SetActive(true);
            restartButton.gameObject.SetActive(true);
        } else {
            pauzeButton.gameObject.SetActive(false);
            restartButton.gameObject.SetActive(false);
        }
    }
}
