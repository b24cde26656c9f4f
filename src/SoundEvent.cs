using System;
using UnityEngine;

/// <summary>
/// Serializable so arrays of these can be edited in the inspector.
/// </summary>
[Serializable]
public class SoundEvent {
    public string name;
    public AudioClip clip;

    public float defaultVolume;
    public Vector2 volumeRange;

    public float defaultPitch;
    public Vector2 pitchRange;

    public bool loop;

    /// <summary>
    /// Gets the default volume.
    /// </summary>
    /// <returns></returns>
    public float GetVolume() {
        return defaultVolume;
    }

    /// <summary>
    /// Gets the default pitch
    /// </summary>
    /// <returns></returns>
    public float GetPitch() {
        return defaultPitch;
    }

    /// <summary>
    /// Gets a random volume between the defined VolumeRange.
    /// </summary>
    /// <param name="t">Value for random.</param>
    /// <returns></returns>
    public float GetVolume(float t) {
        // t picks a point between the range ends and Mathf.Lerp clamps it to 0..1. E.g. range
        // (0.4, 0.8) gives 0.6 at t 0.5 and 0.8 at t 2.
        return Mathf.Lerp(volumeRange.x, volumeRange.y, t);
    }

    /// <summary>
    /// Gets a random pitch between the defined PitchRange.
    /// </summary>
    /// <param name="t">Value for random.</param>
    /// <returns></returns>
    public float GetPitch(float t) {
        // Same mapping as GetVolume(t), over pitchRange.
        return Mathf.Lerp(pitchRange.x, pitchRange.y, t);
    }
}
