/*
 * One carousel entry of the level select menu: it scales up and stops spinning its inner wheel
 * when focused, and sends its clicks to the owning LevelSelectMenu. An unfocused item asks the
 * menu to select it, while a focused item's main button starts the level.
 */
using UnityEngine;

public class LevelSelectMenuItem : MonoBehaviour
{
	public UIButton mainButton;
	public UIButton backGroundButton;
	public UILabel titleLabel;
	public UILabel numberLabel;
	public UILabel captionLabel;
	public UISprite awardSprite;
	
	public Transform outerWheel;
	public Transform innerWheel;

	public Vector3 normalSize = new Vector3(1f, 1f, 1f);
	public Vector3 focusedSize = new Vector3(1.1f, 1.1f, 1.1f);
	public float innerWheelRotationSpeed = 10;

	public string focusedMainButtonSprite = "playbutton_action_graphic";
	public string unfocusedMainButtonSprite = "playbutton_active_graphic";
	
	public bool dlc = false;
	
	private LevelSelectMenu parent;
	private bool focused = false;
	private float tweenDuration = 0.5f;
	private float lastRealTime;
	
	void Update()
	{
		// Uses real time so the wheel keeps turning while the game is paused with a zero
		// timeScale.
		float dt = Time.realtimeSinceStartup - lastRealTime;
		if(!focused)
		{
			innerWheel.Rotate(0, 0, innerWheelRotationSpeed * dt, Space.Self);
		}
		lastRealTime = Time.realtimeSinceStartup;
	}
	
	public void Init(LevelSelectMenu parent)
	{
		this.parent = parent;
		// Seeding the timestamp here keeps the first Update from rotating by the whole time since
		// startup.
		lastRealTime = Time.realtimeSinceStartup;
		// DLC items use the same half-circle sprite whether focused or not.
		if(dlc){
			focusedMainButtonSprite = "halfcircle_dlc";
			unfocusedMainButtonSprite = "halfcircle_dlc";
		}
		
		UIEventListener.Get(backGroundButton.gameObject).onClick = OnFocus;
		UIEventListener.Get(mainButton.gameObject).onClick = OnPlay;
		
		UnFocus();
	}
	
	public void Focus()
	{
		NGUITools.SetActive(this.gameObject, true);
		focused = true;
		// The background click would only re-select this item, so it is turned off while focused.
		backGroundButton.isEnabled = false;
    	mainButton.GetComponentInChildren<UISprite>().spriteName = focusedMainButtonSprite;
		TweenScale.Begin(gameObject, tweenDuration, focusedSize);
	}
	
	public void UnFocus()
	{
		focused = false;
		backGroundButton.isEnabled = true;
		UISprite sprite = mainButton.GetComponentInChildren<UISprite>();
		
		if (sprite != null)
		{
			sprite.spriteName = unfocusedMainButtonSprite;
		}
		
		TweenScale.Begin(gameObject, tweenDuration, normalSize);
	}
	
	void OnFocus(GameObject obj)
	{
		parent.OnItemClick(this);
	}
	
	public void OnPlay(GameObject obj)
	{
		// The first click on an unfocused item selects it; only a second click on the focused item
		// plays.
		if(focused)
		{
			parent.OnPlay();
		}
		else
		{
			OnFocus(obj);
		}
	}
}
