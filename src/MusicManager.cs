/*
 * Plays background music from a SoundCollection by cross-fading between two AudioSources added to
 * this GameObject. Awake builds the playlist from the collection's clips in array order and
 * re-applies the mute level stored in PlayerPrefs. beginPlayback starts at an index, and then an
 * Invoke chain calls PlayNextTrack one second before each clip ends. Each of those calls plays the
 * selected clip and advances the index, wrapping at the end. Play swaps the two sources, fades the
 * new one up to the clip's default volume and fades the old one down to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager: MonoBehaviour {
    public SoundCollection musicCollection;
    /// <summary>
    /// Clip indices used by selectedTrack and entry points refer to this list, in collection order
    /// unless Shuffle has reordered it.
    /// </summary>
    List<AudioClip> playlist;
    private bool unMute;
    /// <summary>
    /// Index of the clip the next PlayNextTrack call plays. NextTrack runs right after each start,
    /// so it points one past the clip now playing.
    /// </summary>
    private int selectedTrack;
    public string currentTrack;
    public bool loop = true;
    private const string MUTEKEY = "settings-music-mute";
    public float fadeDuration = 1f;

    private AudioSource activeAudio;
    private AudioSource inactiveAudio;

    private static MusicManager instance;

    /// <summary>
    /// Index returned by the last getNewEntryPoint call, used to redraw once on an immediate
    /// repeat.
    /// </summary>
    int previous = 20;
    public static MusicManager Instance {
        get { return instance; }
    }

    private void Awake() {
        if(instance != null)
            Debug.LogError("Multiple MusicManagers present in the scene!", this);

        // The last manager to run Awake becomes the instance.
        instance = this;

        playlist = new List<AudioClip>();
        CreatePlayList();
        // Two sources are needed so one can fade out while the other fades in. Both start silent
        // and are raised only by the fades.
        activeAudio = gameObject.AddComponent<AudioSource>();
        activeAudio.volume = 0f;
        activeAudio.loop = loop;

        inactiveAudio = gameObject.AddComponent<AudioSource>();
        inactiveAudio.volume = 0f;
        inactiveAudio.loop = loop;
        // Mute: 0 plays music, 1 stops it, 2 silences all audio through AudioListener. At startup
        // the saved value is applied as saved.
        Mute = Mute;
    }

    public int Mute {
        get { return PlayerPrefs.GetInt(MUTEKEY, 0); }
        set {
            PlayerPrefs.SetInt(MUTEKEY, Mathf.Clamp(value, 0, 2));

            if (value == 1) {
                activeAudio.Stop();
                inactiveAudio.Stop();

                AudioListener.volume = 1f;
            } else if (value == 2) {
                AudioListener.volume = 0f;
            } else {
                // Forces Play to restart even when the clip is already assigned to the active
                // source.
                unMute = true;
                PlayCurrentTrack();
                AudioListener.volume = 1f;
            }
        }
    }

    public int getNewEntryPoint() {
        // The integer Range excludes its maximum, so this yields 0 to Count-1. Only one redraw is
        // made, so the same index can still come back.
        int track = UnityEngine.Random.Range(0, playlist.Count);
        if(track == previous) {
            track = UnityEngine.Random.Range(0, playlist.Count);
        }
        previous = track;
        return track;
    }

    private void PlayCurrentTrack()
    {
        // Mute reads PlayerPrefs, which the setter has just written.
        if (activeAudio.clip != null && Mute == 0)
        {
            Play(activeAudio.clip);
        }
    }

    [ContextMenu("PlayNextTrack")]
    void PlayNextTrack() {
        if(currentTrack.Equals("SM_Title_theme"))
        {
            Play(musicCollection.titleMusic.clip);
            // Scheduling one second early lets the cross-fade overlap the clip's end. For a
            // 180-second clip, the next call comes at 179 seconds.
            Invoke("PlayNextTrack", musicCollection.titleMusic.clip.length - 1f);
        }
        else
        {
            currentTrack = playlist[selectedTrack].ToString();
            Play(playlist[selectedTrack]);
            Invoke("PlayNextTrack", playlist[selectedTrack].length - 1f);
            NextTrack();
        }        
    }

    public void beginPlayback(int entryPoint) {
        Play(playlist[entryPoint]);
        // Setting the index and then calling NextTrack makes the scheduled call play the following
        // clip. With 5 clips and entry 4, selectedTrack becomes 0.
        selectedTrack = entryPoint;
        currentTrack = playlist[entryPoint].name;
        Invoke("PlayNextTrack", playlist[entryPoint].length - 1f);
        NextTrack();
    }

    void NextTrack() {
        selectedTrack = selectedTrack + 1;
        if (selectedTrack >= playlist.Count) {
            selectedTrack = 0;
        }
    }
     
    public void Play(AudioClip track) {
        // A request for the clip already assigned does nothing unless unMute is set.
        if (track != activeAudio.clip || unMute) {
            unMute = false;
            AudioSource temp = activeAudio;
            activeAudio = inactiveAudio;
            inactiveAudio = temp;

            // The new source starts at zero volume, so the fade below rises from 0.
            activeAudio.volume = 0;
            activeAudio.clip = track;
            currentTrack = track.name;
            float volume = 0.5f;
            SoundEvent sound = FindSongInCollection(track);
            if (sound != null) {
                volume = sound.defaultVolume;
            }
            // While muted, the clip is assigned but not played. Setting Mute to 0 later replays it
            // through PlayCurrentTrack.
            if (Mute == 0) {
                activeAudio.Play();

                // Cancels any fades still running, so an earlier fade cannot keep changing a
                // source's volume after this swap.
                StopAllCoroutines();
                StartCoroutine(FadeRoutine(activeAudio, activeAudio.volume, volume, fadeDuration));
                // The old source keeps playing, only at zero volume.
                StartCoroutine(FadeRoutine(inactiveAudio, inactiveAudio.volume, 0f, fadeDuration));
            }
        }
    }

    public void Shuffle() {
        System.Random rng = new System.Random();
        int n = playlist.Count;
        while (n > 1) {
            // k may be the slot being filled itself, so a clip can stay where it is.
            int k = rng.Next(n);
            n--;
            AudioClip value = playlist[k];
            playlist[k] = playlist[n];
            playlist[n] = value;
        }
    }

    private IEnumerator FadeRoutine(AudioSource audio, float from, float to, float duration) {
        // Real time keeps fades moving when Time.timeScale is 0.
        float start = Time.realtimeSinceStartup;
        float end = start + duration;

        while (Time.realtimeSinceStartup < end) {
            // Halfway through a 1-second fade, t is 0.5 and the volume is midway between from and
            // to.
            float t = Mathf.InverseLerp(start, end, Time.realtimeSinceStartup);
            audio.volume = Mathf.Lerp(from, to, t);
            yield return null;
        }

        // The loop can exit before t reaches 1, so the exact target is set here.
        audio.volume = to;
    }

    private SoundEvent FindSongInCollection(AudioClip track) {
        // Matches by clip reference and returns the first matching entry. A null result leaves the
        // 0.5 default in Play.
        for (int i = 0; i < musicCollection.sounds.Length; i++) {
            var sound = musicCollection.sounds[i];
            if (sound.clip == track) {
                return sound;
            }
        }
        return null;
    }

    private void CreatePlayList()
    {
        // Uses the collection's enumerator over its sounds array, so the order follows the array.
        foreach (SoundEvent track in musicCollection)
        {
            playlist.Add(track.clip);
        }            
    }
}
