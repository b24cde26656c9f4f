using UnityEngine;

public class FadeScript : MonoBehaviour {

    public bool fadeOutText;

	public GameObject enterCollider;
	public GameObject exitCollider;

    public float timeScale;

    [HideInInspector]
    public bool fade;

	public bool followPlayer;

	private TextMesh tMesh;

	// Use this for initialization
	void Awake () 
	{
        // Needs a TextMesh on the first child and children named TriggerFadeIn and TriggerFadeOut.
        // A missing child makes Find return null and the .gameObject access throw.
        tMesh = transform.GetChild(0).GetComponent<TextMesh>();
		enterCollider = transform.Find ("TriggerFadeIn").gameObject;
		exitCollider = transform.Find ("TriggerFadeOut").gameObject;

        if (fadeOutText)
        {
            // The starting alpha is taken from timeScale in both cases.
            setAlpha(tMesh, timeScale);
        }
        else
        {
              setAlpha(tMesh, timeScale);
        }
	}
	
	// Update is called once per frame
	void Update () 
	{
        // Once a trigger sets fade, it stays true in this class, so the alpha keeps changing every
        // frame until it reaches 0 or 1.
        if(fade)
        {
            if(fadeOutText)
            {
                fadeOut();
            }
            else
            {
                fadeIn();
            }
        }
        // A zero timeScale becomes 1 only after Awake has already used it as the starting alpha.
        if (timeScale == 0)
        {
            timeScale = 1;
        }
	}
    void fadeOut()
    {
        if (tMesh != null)
        {
            fadeOutAlpha(tMesh, 1f);
        }
    }
    void fadeIn()
    {
        if (tMesh != null)
        {
            fadeInAlpha(tMesh, 1f);
        }
    }

	private void FollowPlayer(){
	}

    void setAlpha(TextMesh textMesh, float alpha)
    {
        Color tempColor = textMesh.color;
        tempColor.a = alpha;
        textMesh.color = tempColor;
    }

    /// <summary>
    /// A negative value is seconds for a full fade: -2 adds 0.5 per second. A positive value is a
    /// rate: 2 reaches full in 0.5 s. Alpha is clamped to 0..1.
    /// </summary>
    void fadeInAlpha(TextMesh textMesh, float timeScale)
    {
        Color tempColor = textMesh.color;

        if (timeScale < 0f)
        {
            tempColor.a += Time.deltaTime / Mathf.Abs(timeScale);
        }
        else
        {
            tempColor.a += Time.deltaTime * timeScale;
        }

        tempColor.a = Mathf.Clamp01(tempColor.a);
        textMesh.color = tempColor;
    }

    void fadeInAlpha(TextMesh textMesh)
    {
        Color tempColor = textMesh.color;
        tempColor.a += Time.deltaTime;

        tempColor.a = Mathf.Clamp01(tempColor.a);
        textMesh.color = tempColor;
    }

    /// <summary>
    /// Same rule as fadeInAlpha, subtracting. Alpha does not go below 0.
    /// </summary>
    void fadeOutAlpha(TextMesh textMesh, float timeScale)
    {
        Color tempColor = textMesh.color;

        if (timeScale < 0f)
        {
            tempColor.a -= Time.deltaTime / Mathf.Abs(timeScale);
        }
        else
        {
            tempColor.a -= Time.deltaTime * timeScale;
        }

        tempColor.a = Mathf.Clamp01(tempColor.a);
        textMesh.color = tempColor;
    }

    void fadeOutAlpha(TextMesh textMesh)
    {
        Color tempColor = textMesh.color;
        tempColor.a -= Time.deltaTime;

        tempColor.a = Mathf.Clamp01(tempColor.a);
        textMesh.color = tempColor;
    }
}
