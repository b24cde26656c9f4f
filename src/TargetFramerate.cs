/*
 * Applies the inspector frame-rate target once, when the component wakes.
 */
using UnityEngine;

public class TargetFramerate : MonoBehaviour{

    public int targetFramerate = 30;

    void Awake(){
        Application.targetFrameRate = targetFramerate;
    }
}
