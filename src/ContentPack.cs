/*
 * Holds a level pack's store data and its level collections, and keeps two per-pack flags, locked
 * and hidden, in SecurePlayerPrefs under keys built from the object's name. Unlocking a pack can
 * hide the pack named by hideOnUnlock, and it reports achievementId to AchievementManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContentPack : MonoBehaviour {

    #region locked

    [SerializeField]
    private bool defaultLocked = false;
    /// <summary>
    /// Filled with the object's name, so two packs with the same name share one lock state.
    /// </summary>
    private const string lockedKey = "content-{0}-locked";

    public bool IsLocked {
        get {
            // With no saved value this falls back to defaultLocked; any stored value other than 1
            // reads as unlocked.
            return SecurePlayerPrefs.GetInt(string.Format(lockedKey, name), defaultLocked ? 1 : 0) == 1;
        }
        set {
            SecurePlayerPrefs.SetInt(string.Format(lockedKey, name), value ? 1 : 0);

            // Both side effects run on every set to false, not only on the first unlock.
            if (!value && hideOnUnlock != null)
                hideOnUnlock.IsHidden = true;

            if (!value && achievementId != string.Empty)
                AchievementManager.GetInstance().OnLevelPackBought(achievementId);
        }
    }

    public void ResetLockStateToDefault() {
        // After the key is deleted, IsLocked falls back to defaultLocked again.
        SecurePlayerPrefs.DeleteKey(string.Format(lockedKey, name));
    }

    #endregion

    #region hidden

    private const string hiddenKey = "content-{0}-hidden";

    public bool IsHidden {
        get { return SecurePlayerPrefs.GetInt(string.Format(hiddenKey, name), 0) == 1; }
        set { SecurePlayerPrefs.SetInt(string.Format(hiddenKey, name), value ? 1 : 0); }
    }

    [ContextMenu("Hide")]
    public void Hide() {
        IsHidden = true;
    }

    [ContextMenu("Unhide")]
    public void UnHide() {
        IsHidden = false;
    }

    #endregion


    public string title = string.Empty;
    public string description = string.Empty;
    public string achievementId = string.Empty;

    public Texture storeSplash;

    public ContentPack hideOnUnlock;

    // Levels in this pack
    public List<LevelCollection> levelcollections;
}
