// Stand-in for the NGUI plug-in: widgets plainly hold what the menus set (text, sprite names,
// textures, colour), UIEventListener turns the press and click messages the host sends into the
// menus' delegates, and TweenScale sets the target scale at once. (UIViewport is the game's own.)
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

public class UISlicedSprite : UISprite { }

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
}

public class UIPanel : MonoBehaviour
{
    public Vector4 clipRange;
}

public class UIDraggablePanel : MonoBehaviour
{
    /// <summary>Moves the panel's content by the scroll delta, as a mouse wheel would.</summary>
    public void Scroll(float delta)
    {
        transform.localPosition += new Vector3(0f, -delta * 100f, 0f);
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }
}

public class TweenScale : MonoBehaviour
{
    /// <summary>Scales the object to the target; the stand-in does not animate, the scale is set at once.</summary>
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = go.GetComponent<TweenScale>();
        if (tween == null) tween = go.AddComponent<TweenScale>();
        go.transform.localScale = scale;
        return tween;
    }
}

public static class UICamera
{
    private static bool touchEnabled = true;

    public static bool GetTouchEnabled() { return touchEnabled; }
    public static void SetTouchEnabled(bool value) { touchEnabled = value; }

    /// <summary>Host: presses, releases and clicks a button as NGUI sends it; a disabled UIButton or
    /// collider gets nothing.</summary>
    public static bool Click(GameObject go)
    {
        UIButton button = go.GetComponent<UIButton>();
        Collider collider = go.GetComponent<Collider>();
        if (!go.activeInHierarchy || (button != null && !button.isEnabled) || (collider != null && !collider.enabled)) return false;
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        return true;
    }
}
