/*
 * Plays a SpriteAnimation by swapping the main texture of the renderer's material at a fixed frame
 * rate. Awake caches the frames and builds a map from frame name to index. Update advances one
 * frame once the frame length has passed. Each frame's state then decides whether playback stops,
 * jumps to its loop index or moves on.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Renderer))]
public class SpriteAnimator : MonoBehaviour
{
    public SpriteAnimation animation;
    private Material mat;
    private SpriteKeyFrame[] frames;
    private float frameLength;
    private Dictionary<string, int> keys = new Dictionary<string, int>();
    private int index;
    public bool IsPlaying = false;
    public bool debug;
    private float lastFrame;

    private SpriteKeyFrame currentFrame;
    
    void Awake()
    {
        frames = animation.frames;
        mat = GetComponent<Renderer>().material;
        // For example 25 fps gives 0.04 s per frame; the animation field must already be assigned
        // when Awake runs.
        frameLength = 1f / animation.fps;
        for (int i = 0; i < frames.Length; i++)
        {
            string key = frames[i].name;
            // Unnamed frames get no key, and Dictionary.Add throws if two frames share a name.
            if (key.Length > 0)
            {
                keys.Add(key, i);
            }
        }
    }

    void Start()
    {
        if (animation.autoPlay)
        {
            GotoAndPlay(0);
        }
    }

	void Update ()
    {
        if (IsPlaying)
        {
            float dif = Time.time- lastFrame;
            // At most one frame advances per Update, and NextFrame resets lastFrame to the current
            // time, so any time beyond frameLength is dropped.
            if (dif > frameLength)
            {
                NextFrame();
            }
        }
	}

    public void Goto(int index)
    {
        if (debug)
        {
            Debug.Log("SpriteAnimator:" + name + " goto " + index);
        }

        currentFrame = frames[index];
        mat.mainTexture = currentFrame.sprite;
        this.index = index;
    }

    /// <summary>
    /// Unknown names are ignored without any message, and the play and stop name overloads behave
    /// the same way.
    /// </summary>
    public void Goto(string name)
    {
        int index;
        if (keys.TryGetValue(name, out index))
        {
            Goto(index);
        }
    }

    public void GotoAndPlay(int index)
    {
        Goto(index);
        IsPlaying = true;
        lastFrame = Time.time;
    }

    public void GotoAndPlay(string name)
    {
        int index;
        if (keys.TryGetValue(name, out index))
        {
            GotoAndPlay(index);
        }
    }

    public void GotoAndStop(int index)
    {
        Goto(index);
        IsPlaying = false;
    }

    public void GotoAndStop(string name)
    {
        int index;
        if (keys.TryGetValue(name, out index))
        {
            GotoAndStop(index);
        }
    }

    void NextFrame()
    {
        lastFrame = Time.time;

        // A Stop frame ends playback but is still re-applied below; otherwise, with 5 frames,
        // index 4 wraps to 0.
        if (currentFrame.state == AnimState.Stop)
        {
            IsPlaying = false;
        }
        else if (currentFrame.state == AnimState.Loop)
        {
            index = currentFrame.loop;
        }
        else
        {
            
            index = (index+1)%frames.Length;

        }
        Goto(index);
    }
}
