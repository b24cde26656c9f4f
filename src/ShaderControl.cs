/*
 * Sets three line-shader parameters on this object's renderer material at start, always using the
 * red preset.
 */
using UnityEngine;

public class ShaderControl : MonoBehaviour {

    public enum lineType {regular,red,red_mac,blue,yellow}
    
    /// <summary>
    /// Only red and red_mac have presets, so every other type leaves all three values at 0;
    /// Renderer.material gives this renderer its own material instance, so other objects sharing
    /// the material keep their values.
    /// </summary>
    void setShaderValues(lineType type){
        float lineHardness = 0;
        float brightnessFactor = 0;
        float brightnessHardness = 0;
        
        switch(type){
            case lineType.red:
                lineHardness = 3f;
                brightnessFactor = 5f;
                brightnessHardness = 2.5f;
            break;
            case lineType.red_mac:
                lineHardness = 2f;
                brightnessFactor = 3f;
                brightnessHardness = 2f;
            break;
        }
        
        GetComponent<Renderer>().material.SetFloat("_LineHardness",lineHardness);
        GetComponent<Renderer>().material.SetFloat("_BrightnessFactor",brightnessFactor);
        GetComponent<Renderer>().material.SetFloat("_BrightnessHardness",brightnessHardness);
    }

    // Use this for initialization
    void Start () {
        setShaderValues(lineType.red);
    }
    
}
