/*
 * Playback modes for an animation: play, stop or loop.
 */
using UnityEngine;

public enum AnimState
{
    Play = 0,
    Stop = 1,
    Loop = 2
};
