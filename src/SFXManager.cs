/*
 * Plays sound effects by name from a SoundCollection. Instance creates the manager from a
 * Resources prefab when none exists. One-shots get a temporary GameObject that is destroyed after
 * the clip's length. Looping sounds get an AudioSource on this object, registered by name in
 * audioSources, so a repeated PlaySound call with volume and pitch changes the existing source
 * instead of adding another. The two InOrder methods are meant to be called repeatedly: the first
 * call plays the start clip and records when it ends, and calls after that time start the loop
 * clip. Update clears every looping effect while the level is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SFXManager :MonoBehaviour {
    public SoundCollection soundCollection;
    public float fadeDuration = 2f;

    /// <summary>
    /// One looping AudioSource per sound name. One-shots are in here only for the duration of their
    /// Play call.
    /// </summary>
    Dictionary<string, AudioSource> audioSources;

    private static SFXManager instance;

    private AudioSource activeAudio;
    private AudioSource inactiveAudio;
    /// <summary>
    /// Real-time window of the start clip, written and read by both InOrder methods.
    /// </summary>
    private float start;
    private float end;

    /// <summary>
    /// engineStarting is set once the start clip is launched, and engineStarted once its end time
    /// has passed. StopRollSound clears both.
    /// </summary>
    private bool engineStarted;
    private bool engineStarting;
    private bool mute;
    private const string MUTEKEY = "settings-sfx-mute";
    private const string prefabPath = "SFXManager";

    /// <summary>
    /// False only after a roll start clip has played, so StopRollSound plays "rollEnd" only after a
    /// start.
    /// </summary>
    private bool firstTime = true;

    /// <summary>
    /// Lets PlaySoundsInOrder launch its start clip once, until StopSound sets it back to true.
    /// </summary>
    private bool unique = true;

    public static SFXManager Instance {
        get {
            AssertExistence();
            return instance;
        }
    }

    private static void AssertExistence() {
        if (instance == null) {
            // Needs a prefab named by prefabPath in a Resources folder. Instantiating it runs the
            // copy's Awake, which also assigns instance.
            GameObject res = (GameObject)Resources.Load(prefabPath, typeof(GameObject));
            SFXManager sfxManager = res.GetComponent<SFXManager>();
            instance = Instantiate(sfxManager);
        }
    }

    private void Awake() {
        if (instance != null)
            Debug.LogError("Multiple SFXManagers present in the scene!", this);

        instance = this;

        audioSources = new Dictionary<string, AudioSource>();
        activeAudio = gameObject.AddComponent<AudioSource>();
        activeAudio.volume = 0f;
        activeAudio.loop = true;
        inactiveAudio = gameObject.AddComponent<AudioSource>();
        inactiveAudio.volume = 0f;
        inactiveAudio.loop = true;
    }

    public bool Mute {
        get { return PlayerPrefs.GetInt(MUTEKEY, 0) != 0; }
        set {
            PlayerPrefs.SetInt(MUTEKEY, value ? 1 : 0);
            if (value == true) {
                mute = true;
            } else {
                mute = false;
            }
        }
    }

    void Update() {
        // The null check lets this run in scenes without a LevelManager. Pausing stops looping
        // effects every frame, but not one-shots or activeAudio.
        if (LevelManager.Instance != null && LevelManager.Instance.IsLevelPauzed)
        {
            StopAllSFX();
        }

    }

    public AudioSource PlayOneTime(string soundName) {
        // Checks the mute field, which only the setter updates.
        if (!mute) {
            SoundEvent sfx = soundCollection[soundName];
            AudioClip clip = sfx.clip;
            GameObject go = new GameObject("TempAudio");
            AudioSource audio = go.AddComponent<AudioSource>();

            audio.clip = clip;
            audio.volume = PlayerPrefs.GetInt(MUTEKEY, 0) < 2 ? sfx.defaultVolume : 0;
            audio.pitch = sfx.defaultPitch;
            // Add throws if a looping sound with the same name is registered. The entry is removed
            // again before returning, so one-shots never stay in the map.
            audioSources.Add(soundName, audio);
            audio.Play();
            // Destruction is delayed by the clip's length, so the clip finishes first.
            Destroy(go, clip.length);

            audioSources.Remove(soundName);
            return audio;
        }
        return new AudioSource();
    }

    public AudioSource PlayOneTime(string soundName, float volume, float pitch) {
        if (!mute) {
            SoundEvent sfx = soundCollection[soundName];
            AudioClip clip = sfx.clip;
            GameObject go = new GameObject("TempAudio");
            AudioSource audio = go.AddComponent<AudioSource>();

            audio.clip = clip;
            // Volume and pitch are interpolation factors inside the event's ranges, not absolute
            // values. With volumeRange (0.2, 0.8) and volume 0.5, the result is 0.5.
            audio.volume = PlayerPrefs.GetInt(MUTEKEY, 0) < 2 ? sfx.GetVolume(volume) : 0;
            audio.pitch = sfx.GetPitch(pitch);
            audioSources.Add(soundName, audio);
            audio.Play();
            Destroy(go, clip.length);

            audioSources.Remove(soundName);
            return audio;
        }
        return new AudioSource();
    }

    public void PlaySound(string soundName) {
        // Skips names that are already looping, so repeated calls neither restart the sound nor
        // reset its volume.
        if (!mute && !audioSources.ContainsKey(soundName)) {
            SoundEvent sfx = soundCollection[soundName];
            if (sfx != null) {
                PlaySound(soundName, sfx.defaultVolume, sfx.defaultPitch);
            }
        }
    }

    public void PlaySound(string soundName, float volume, float pitch) {
        if (!mute) {
            SoundEvent sfx = soundCollection[soundName];
            AudioSource source = null;

            // An existing source takes the new volume and pitch without restarting.
            if (audioSources.TryGetValue(soundName, out source)) {
                source.volume = sfx.GetVolume(volume);
                source.pitch = sfx.GetPitch(pitch);
            } else if (sfx != null) {
                source = gameObject.AddComponent<AudioSource>();
                source.clip = sfx.clip;
                source.volume = sfx.GetVolume(volume);
                source.pitch = sfx.GetPitch(pitch);
                source.loop = true;
                source.Play();

                audioSources.Add(soundName, source);
            }
        }
    }

    public void StopSound(string soundName) {
        AudioSource source = null;

        if (audioSources.TryGetValue(soundName, out source)) {
            source.Stop();
            audioSources.Remove(soundName);
            // Removes only the AudioSource component. This GameObject stays.
            Destroy(source);
        }

        // Resets even when the name was not registered, allowing PlaySoundsInOrder to start again.
        unique = true;

    }

    public void StopAllSFX() {
        foreach (KeyValuePair<string, AudioSource> item in audioSources) {
            AudioSource value = item.Value;
            value.Stop();
            Destroy(value);
        }
        // Destroy is deferred, so the loop can run over the map before it is cleared.
        audioSources.Clear();
    }

    public void StopRollSound() {
        if (activeAudio != null && audioSources != null) {
            activeAudio.mute = true;
            activeAudio.Stop();
            // Setting firstTime here stops repeated calls from replaying the end sound.
            if (!audioSources.ContainsKey("rollEnd") && !firstTime) {
                PlayOneTime("rollEnd");
                firstTime = true;
            }

            engineStarted = false;
            engineStarting = false;
        }

    }

    public void PlayRollSoundsInOrder(string startSoundName, string loopSoundName) {
        if (!mute) {
            activeAudio.mute = false;
            // The start clip plays only when the loop source is idle and no start is in progress.
            if (!activeAudio.isPlaying && !engineStarting) {
                SoundEvent sfxStart = soundCollection[startSoundName];

                start = Time.realtimeSinceStartup;
                end = start + sfxStart.clip.length;

                PlayOneTime(startSoundName);

                engineStarting = true;

                firstTime = false;
            }

            // A 2-second start clip launched at time 10 gives an end of 12. The first call after
            // that marks the engine as started.
            if (!engineStarted && Time.realtimeSinceStartup > end) {
                engineStarted = true;
            }

            if (engineStarted) {
                // The loop clip starts once and fades in from 0 to its default volume over
                // fadeDuration.
                if (!activeAudio.isPlaying) {
                    SoundEvent sfxLoop = soundCollection[loopSoundName];

                    activeAudio.volume = 0;
                    activeAudio.clip = sfxLoop.clip;
                    activeAudio.pitch = sfxLoop.defaultPitch;
                    activeAudio.Play();
                    StartCoroutine(FadeRoutine(activeAudio, 0f, sfxLoop.defaultVolume, fadeDuration));
                }
            }
        }
    }

    public void PlaySoundsInOrder(string startSoundName, string loopSoundName) {
        if (!mute) {
            // Because of unique, the start clip does not replay after StopRollSound clears
            // engineStarting. Only StopSound re-enables it.
            if (!engineStarting && unique) {
                SoundEvent sfxStart = soundCollection[startSoundName];

                start = Time.realtimeSinceStartup;
                end = start + sfxStart.clip.length;

                PlayOneTime(startSoundName);

                engineStarting = true;

                unique = false;
            }

            if (!engineStarted && Time.realtimeSinceStartup > end) {
                engineStarted = true;
            }

            if (engineStarted) {
                // The short PlaySound overload ignores names already looping, so calling this
                // every frame starts the loop only once.
                PlaySound(loopSoundName);
            }
        }
    }

    private IEnumerator FadeRoutine(AudioSource audio, float from, float to, float duration) {
        // Uses real time, so fades also run while Time.timeScale is 0.
        float start = Time.realtimeSinceStartup;
        float end = start + duration;

        while (Time.realtimeSinceStartup < end) {
            float t = Mathf.InverseLerp(start, end, Time.realtimeSinceStartup);
            audio.volume = Mathf.Lerp(from, to, t);
            yield return null;
        }

        audio.volume = to;
    }
}
