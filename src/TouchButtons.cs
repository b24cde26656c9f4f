/*
 * Four on-screen arrow buttons, hit-tested and drawn inside OnGUI on every GUI event, so Update
 * has nothing to do. The button size comes from screen DPI, and the layout is anchored to the
 * bottom corners. Each button reads both Input.touches and mouse events and sets the shared
 * lastInputTouch flag. The held results feed torque through left and right and scale through down
 * and up. Repaint also dims four shared sprites to half alpha.
 */
using UnityEngine;

public class TouchButtons : ControlScheme
{
    public GameObject unsupportedResolution;

    public UISlicedSprite pauzeButton;
    public UISlicedSprite restartButton;
    public UISlicedSprite pauzeButtonOuter;
    public UISlicedSprite restartButtonOuter;


    public GUIStyle buttonStyle;

    public GUIContent downContent;
    public GUIContent upContent;
    public GUIContent leftContent;
    public GUIContent rightContent;

    private const float buttonSizeInInches = 0.74f;

    private bool up;
    private bool down;
    private bool left;
    private bool right;

    private Rect downRect;
    private Rect upRect;
    private Rect leftRect;
    private Rect rightRect;

    private Rect downHitRect;
    private Rect upHitRect;
    private Rect leftHitRect;
    private Rect rightHitRect;

    private float buttonSizeInPixels = 512;

    private float deltaTouchTime = 0;

    /// <summary>
    /// Static copies of the inspector sprites, set in OnEnable, so the most recently enabled
    /// instance's sprites are the ones dimmed.
    /// </summary>
    private static UISlicedSprite pauzeTexture;
    private static UISlicedSprite restartTexture;
    private static UISlicedSprite pauzeOuterTexture;
    private static UISlicedSprite restartOuterTexture;

    private void OnEnable()
    {

        // Cleared on enable and on disable so no button reports as still held from an earlier
        // session.
        up = down = left = right = false;

        pauzeTexture = pauzeButton;
        restartTexture = restartButton;
        pauzeOuterTexture = pauzeButtonOuter;
        restartOuterTexture = restartButtonOuter;
    }

    private void OnDisable()
    {
        up = down = left = right = false;
    }

    private void OnGUI()
    {

        if (!lastInputTouch)
        {
            deltaTouchTime += Time.deltaTime;
        }else
        {
            deltaTouchTime = 0;
        }

         DrawHelpOverlay();
        
        textureAlphaChannel = 1;
        if (Screen.dpi != 0)
        {
            // At 326 DPI, 0.74 inches comes to about 241 px; 260 px is used when DPI reads 0.
            buttonSizeInPixels = Screen.dpi * buttonSizeInInches;
        } else
        {
            Debug.Log("DPI COULD NOT BE READ!");
            buttonSizeInPixels = 260;
        }
        downRect.width = upRect.width = leftRect.width = rightRect.width = downRect.height = upRect.height = leftRect.height = rightRect.height
            = buttonSizeInPixels;

        // Worked layout for 1920x1080 with 200 px buttons: down (1580,860), up (1700,660), left
        // (20,660), right (140,860). Up and down are staggered at the bottom right, and left and
        // right at the bottom left.
        downRect.x = Screen.width - downRect.width*1.7f;

       

        downRect.y = Screen.height - downRect.height*1.1f;
        upRect.x = Screen.width - upRect.width*1.1f;
        upRect.y = Screen.height - upRect.height*2.1f ;
        leftRect.x = leftRect.width*0.1f;
        leftRect.y = Screen.height - leftRect.height*2.1f  ;
        rightRect.x = rightRect.width*0.7f;
        rightRect.y = Screen.height - rightRect.height*1.1f;
        

        // Hit rects extend 40 px and out to the nearby screen edges. Only mouse events test them;
        // touches test the drawn rect.
        downHitRect = downRect;
        downHitRect.xMin -= 40;
        downHitRect.yMax = Screen.height;

        upHitRect = upRect;
        upHitRect.xMax = Screen.width; 
        upHitRect.yMin -= 40;

        leftHitRect = leftRect;
        leftHitRect.xMin = 0;
        leftHitRect.yMin -= 40;


        rightHitRect = rightRect;
        rightHitRect.xMax += 40;
        rightHitRect.yMax = Screen.height;

        // These four calls must stay in the same order on every event so GetControlID gives each
        // button the same id each time.
        down = TouchButton(downRect, downHitRect, downContent, buttonStyle);
        up = TouchButton(upRect, upHitRect, upContent, buttonStyle);
        left = TouchButton(leftRect, leftHitRect, leftContent, buttonStyle);
        right = TouchButton(rightRect, rightHitRect, rightContent, buttonStyle);
    }

    static float textureAlphaChannel = 1;
   
    private bool TouchButton(Rect buttonRect, Rect hitboxRect, GUIContent content, GUIStyle style)
    {
        int id = GUIUtility.GetControlID(FocusType.Passive);
        Event e = Event.current;
        bool isOnThisControl = false;

        //for multiple touches
        foreach (Touch t in Input.touches)
        {
            if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
            {
                Vector2 pos = t.position;
                pos.y = Screen.height - pos.y;
                if (buttonRect.Contains(pos))
                {
                    GUIUtility.hotControl = id;
                    isOnThisControl = true;
                }

                lastInputTouch = true;
            }
        }

        switch (e.type)
        {
            case EventType.MouseDown:
                lastInputTouch = true;
                // A press inside the hitbox claims hot control, consumes the event and returns
                // held straight away.
                if (hitboxRect.Contains(e.mousePosition))
                {
                    GUIUtility.hotControl = id;
                    isOnThisControl = true;
                    e.Use();
                    return true;
                }
                break;

            case EventType.MouseDrag:
                lastInputTouch = true;
                if (hitboxRect.Contains(e.mousePosition))
                {
                    GUIUtility.hotControl = id;
                    isOnThisControl = true;
                    e.Use();
                }
                else if (GUIUtility.hotControl == id)
                {
                    GUIUtility.hotControl = 0;
                    e.Use();
                }
                break;

            case EventType.MouseUp:
                lastInputTouch = true;
                if (GUIUtility.hotControl == id)
                {
                    GUIUtility.hotControl = 0;
                }
                break;



            case EventType.Repaint:
                
                //if is paused or not in game -disable drawing of buttons
                if (LevelManager.Instance.IsLevelPauzed || LevelManager.Instance.currentLevelRoot ==null || TouchControlLimiter.Instance.IsUsingController)  
                {
                    break;
                }

                GUIStyleState styleState = (isOnThisControl || GUIUtility.hotControl == id) ? style.active : style.normal;
                GUI.color = new Color(1, 1, 1, textureAlphaChannel);

                // With textureAlphaChannel at 1 these sprites get alpha 0.5.
                if(pauzeTexture != null)
                    pauzeTexture.color = new Color(1, 1, 1, textureAlphaChannel/2f);
                if(restartTexture != null)
                    restartTexture.color = new Color(1, 1, 1, textureAlphaChannel/2f);
                if(pauzeOuterTexture != null)
                    pauzeOuterTexture.color = new Color(1, 1, 1, textureAlphaChannel/2f);
                    if(restartOuterTexture != null)
                restartOuterTexture.color = new Color(1, 1, 1, textureAlphaChannel/2f);

                GUI.DrawTexture(buttonRect, styleState.background);

                Texture2D tex = content.image as Texture2D;
                // The icon is drawn at its own pixel size, centred on the button rect.
                GUI.DrawTexture(new Rect(0, 0, tex.width, tex.height) { center = buttonRect.center}, tex, ScaleMode.ScaleToFit, true);
                
                break;
        }

        // Held while a touch is on the button this event or the mouse still holds hot control, so
        // a mouse press stays true from MouseDown until MouseUp.
        return isOnThisControl || GUIUtility.hotControl == id;
    }

    public override float GetTorqueAxis()
    {
        float value = 0;

        // Left and right held together cancel to 0.
        if (left)
        {
            value -= 1;
        }
        if (right)
        {
            value += 1;
        }

        return value;
    }

    public override float GetScaleAxis()
    {
        float value = 0;

        if (down)
        {
            value -= 1;
        }

        
        if (up)
        {
            value += 1;
        }

        return value;
    }

    public override void Update()
    { }
}
