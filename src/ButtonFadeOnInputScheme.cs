/*
 * Shows this button's sprite and enables its collider while the active InControl device is the
 * touch or game-keyboard profile, and hides it and blocks clicks for any other device, reacting
 * only to device changes between Start and OnDestroy.
 */
using UnityEngine;
using InControl;

public class ButtonFadeOnInputScheme : MonoBehaviour {
    [SerializeField]
    private UISlicedSprite sprite;

    BoxCollider boxCollider;

    void Start () {
       InControl.InputManager.OnActiveDeviceChanged += OnActiveDeviceChanged;   
       // GetComponentInParent checks this object first, so the collider may sit here or on an
       // ancestor.
       boxCollider = GetComponentInParent<BoxCollider>();
    }

    void OnDestroy () {
       InControl.InputManager.OnActiveDeviceChanged -= OnActiveDeviceChanged;
    }

    void OnActiveDeviceChanged (InputDevice device) {
        if(device.Name == TouchProfile.NAME || device.Name == GameKeyboardProfile.NAME)
        {
            sprite.alpha = 1f;
            boxCollider.enabled = true;
        }
        else
        {
            sprite.alpha = 0f;
            boxCollider.enabled = false;
        }
    }
}
