/*
 * Serializable animation data: keyframe textures with playback state, loop target and lookup name,
 * plus autoplay and frame-rate settings.
 */
using UnityEngine;

[System.Serializable]
public class SpriteKeyFrame
{
	public Texture sprite;
	public AnimState state;
    public int loop;
    public string name = string.Empty;
    
}

public class SpriteAnimation : MonoBehaviour
{
    public bool autoPlay;
    public SpriteKeyFrame[] frames;
    public float fps=25f; 
}
