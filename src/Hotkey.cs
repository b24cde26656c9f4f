/*
 * Matches a Unity GUI Event against a stored event type, plus the key or mouse button and the
 * exact modifier set.
 */
using UnityEngine;

public struct Hotkey {
    private EventType type;
    private int mouseButton;
    private KeyCode key;
    private EventModifiers modifiers;

    public Hotkey(EventType type, EventModifiers modifiers, KeyCode key, int mouseButton) {
        this.type = type;
        this.modifiers = modifiers;
        this.key = key;
        this.mouseButton = mouseButton;
    }

    public bool CheckEvent(Event e) {
        if (type != e.type) return false;

        if (type == EventType.KeyDown || type == EventType.KeyUp) {
            // Modifiers must match exactly, so holding an extra modifier such as Shift causes a
            // miss.
            if (!e.isKey || key != e.keyCode || e.modifiers != modifiers)
                return false;
        } else if (type == EventType.MouseDown || type == EventType.MouseUp) {
            if (!e.isMouse || mouseButton != e.button || e.modifiers != modifiers)
                return false;
        }

        // Event types other than key and mouse presses match on type alone.
        return true;
    }
}
