/*
 * Describes one vertex of an editable Bezier path: a position plus two tangent offsets stored
 * relative to it. The Handle properties expose the tangents as absolute positions. While the point
 * is locked, moving one handle mirrors the other through the position, so the curve passes
 * smoothly through the point. Clone copies every field into a new instance.
 */
using System;
using UnityEngine;

[Serializable]
public class ControlPoint : System.ICloneable {
    [SerializeField]
    private bool curved = false;

    [SerializeField]
    private Vector3 position = Vector3.zero;

    [SerializeField]
    private Vector3 tangent1 = Vector3.zero;

    [SerializeField]
    private Vector3 tangent2 = Vector3.zero;

    [SerializeField]
    private bool locked = true;

    public ControlPoint() { }

    public ControlPoint(Vector3 position) {
        this.position = position;
    }

    public Vector3 Position {
        get { return position; }
        set { position = value; }
    }

    public Vector3 Tangent1 {
        get { return tangent1; }
        set { tangent1 = value; }
    }

    public Vector3 Handle1 {
        get { return position + tangent1; }
        set {
            // Example: with position (1,0,0), setting the handle to (3,0,0) gives tangent1
            // (2,0,0); if locked, tangent2 becomes (-2,0,0).
            tangent1 = value - position;
            if (locked) tangent2 = -tangent1;
        }
    }

    public Vector3 Tangent2 {
        get { return tangent2; }
        set { tangent2 = value; }
    }

    public Vector3 Handle2 {
        get { return position + tangent2; }
        set {
            tangent2 = value - position;
            if (locked) tangent1 = -tangent2;
        }
    }

    public bool Curved {
        get { return curved; }
        set {
            if (value != curved) {
                // The assignment inside the condition stores the new value and branches on it.
                // Turning curving on gives unit tangents pointing both ways along x; turning it
                // off zeroes both tangents.
                if (curved = value) {
                    // The Vector2 converts implicitly to a Vector3 with z set to 0.
                    tangent1 = -Vector2.right;
                    tangent2 = Vector2.right;
                } else {
                    tangent1 = tangent2 = Vector3.zero;
                }
            }
        }
    }

    public bool Locked {
        get { return locked; }
        set { locked = value; }
    }

    public object Clone() {
        return new ControlPoint() {
            position = this.position,
            tangent1 = this.tangent1,
            tangent2 = this.tangent2,
            curved = this.curved,
            locked = this.locked
        };
    }
}
