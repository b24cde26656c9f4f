using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This Class collects all play-able sounds and can eventually hold some more feature.
/// Not derived from a Generic for faster initial editing.
/// </summary>
public class SoundCollection : MonoBehaviour, IEnumerable {

    /// <summary>
    /// Looked up by SoundEvent.name, not by clip.
    /// </summary>
    public SoundEvent[] sounds;
    public SoundEvent titleMusic;
    Dictionary<string, SoundEvent> dict;

    /// <summary>
    /// Enumerates sounds only; titleMusic is left out.
    /// </summary>
    public IEnumerator GetEnumerator() {
        return sounds.GetEnumerator();
    }

    /// <summary>
    /// Finds a SoundEvent with the specified name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns></returns>
    public SoundEvent this[string name] {
        get {
            // Built once on first lookup, so later edits to sounds are not seen.
            if (dict == null) {
                CreateDictionary();
            }
            if (dict.ContainsKey(name)) {
                return dict[name];
            }
            // Callers get null for unknown names and must check it.
            Debug.LogWarning(string.Format("Tried to acces SoundEvent '{0}' in collection '{1}' but could not be found.", name, this.name), this);
            return null;
        }
    }

    /// <summary>
    /// Creates the internal Dictionary.
    /// </summary>
    private void CreateDictionary() {
        dict = new Dictionary<string, SoundEvent>();

        foreach (var sound in sounds) {
            // With duplicate names, the first entry wins.
            if (dict.ContainsKey(sound.name)) {
                Debug.LogWarning(string.Format("Detected multiple sound events with the name '{0}' in currently used collection. Ignoring.", sound.name));
            } else {
                dict.Add(sound.name, sound);
            }
        }
    }
}
