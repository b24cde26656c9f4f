/*
 * Base for circular menus: item buttons sit evenly on a ring around this transform, and selecting
 * an index turns the ring until that item is at the top. The current turn is kept in angle, in
 * radians; RotateTowards animates it along the shortest arc in a coroutine, and
 * RepositionItemButtons places every button and turns outerWheel to match. Timing uses real time
 * since startup, so the turn and the inner wheel's spin continue at time scale zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class RotatingMenu : MonoBehaviour {
    public GameObject itemButtonPrefab;
    public GameObject mainButton;
    
    public float buttonPositionRadius = 600;
    
    public Transform outerWheel;
    public Transform innerWheel;

    public float rotateDuration = 0.5f;
    public float innerWheelRotationSpeed = 10f;

    protected List<GameObject> itemButtons = new List<GameObject>();
    float angle = 0;
    int selection = 0;
    float lastRealTime = 0;

    public int Selection {
        get {
            return selection;
        }
        set {
            selection = value;
            // Setting Selection starts the animated turn; OnEnable snaps to the selection instead.
            RotateTowards(selection);
        }
    }
    
    protected virtual void OnEnable() {
        RotateTowardsInstantly(selection);
    }
    
    protected virtual void OnDisable() {
        StopAllCoroutines();
    }
    
    protected virtual void Start() {
        lastRealTime = Time.realtimeSinceStartup;
    }
    
    protected virtual void Update() {
        float deltaRealTime = Time.realtimeSinceStartup - lastRealTime;
        // Degrees per real second since the previous frame, about the world z axis.
        innerWheel.Rotate(0, 0, innerWheelRotationSpeed * deltaRealTime, Space.World);
        lastRealTime = Time.realtimeSinceStartup;
    }

    
    protected GameObject AddItemButton(string text, string backgroundSpriteName, UIEventListener.VoidDelegate clickHandler, string imageSpriteName = null) {
        GameObject newItem = Object.Instantiate(itemButtonPrefab);
        newItem.transform.parent = transform;
        // Re-parenting keeps the world scale, so the local scale is reset to one under this menu.
        newItem.transform.localScale = Vector3.one;
        UILabel textLabel = newItem.GetComponentInChildren<UILabel>();
        UISprite bgSprite = newItem.transform.Find("Background").GetComponentInChildren<UISprite>();
        UISprite imageSprite = newItem.transform.Find("Image").GetComponentInChildren<UISprite>();
		
		//make big controls button bigger
		if(imageSpriteName == "controls_icon" || imageSpriteName == "sound_icon" || imageSpriteName == "sound_icon_mute")
		{
			imageSprite.transform.localScale = new Vector3(	imageSprite.transform.localScale.x, 120f, imageSprite.transform.localScale.z);
		}
        if (imageSpriteName == "lock_icon")
		{
			imageSprite.transform.localScale = new Vector3(	140f, imageSprite.transform.localScale.y, imageSprite.transform.localScale.z);
		}
		
        UIButton button = newItem.GetComponentInChildren<UIButton>();

        textLabel.text = text;
        bgSprite.spriteName = backgroundSpriteName;
        if (string.IsNullOrEmpty(imageSpriteName)) {
            imageSprite.enabled = false;
        } else {
            imageSprite.spriteName = imageSpriteName;
        }
        UIEventListener.Get(button.gameObject).onClick = clickHandler;
        
        itemButtons.Add(newItem);
        RepositionItemButtons();
        
        return newItem;
    }
    
    protected void RemoveItemButton(GameObject item) {
        // Destroy is deferred to the end of the frame, so the item is taken out of the list now
        // and the ring re-spaced without it.
        Destroy(item);
        itemButtons.Remove(item);
        RepositionItemButtons();
    }
    
    protected void ClearItemButtons() {
        for (int i = 0; i < itemButtons.Count; i++) {
            Destroy(itemButtons[i].gameObject);
        }
        itemButtons.Clear();
    }
    
    void RepositionItemButtons(float angleOffset = 0) {
        for (int i = 0; i < itemButtons.Count; i++) {
            var itemButton = itemButtons[i];
            // Negating the element angle lays items clockwise and adding pi/2 puts item 0 at the
            // top; with 4 items and no offset, item 1 gets angle 0 and sits at (r, 0).
            float elementAngle = -GetElementAngleRadians(i, itemButtons.Count) + angleOffset + Mathf.PI/2f;
            if (float.IsNaN(elementAngle)) {
                Debug.LogError("NAN!!!");
            }
            itemButton.transform.localPosition = GetElementPosition(elementAngle);
        }
        
        outerWheel.localRotation = Quaternion.AngleAxis(angleOffset * Mathf.Rad2Deg, new Vector3(0, 0, 1));
    }
    
    float GetElementAngleRadians(int element, int totalElements) {
		// With no elements 2*pi/0 is infinity, and infinity times 0 is NaN, so an empty ring
		// returns 0.
		if (totalElements==0) {
			return 0;
		}
		else {
        return (2 * Mathf.PI / totalElements) * element;
		}
    }
    
    Vector3 GetElementPosition(float angle) {
        return  new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), -1) * buttonPositionRadius;
    }
    
    void RotateTowards(GameObject item) {
        int index = itemButtons.IndexOf(item.gameObject);
        RotateTowards(index);
    }
    
    public void RotateTowards(int index) {
        // Passed back negated as the offset, this brings the element to pi/2; with 4 items and
        // index 1 the target is -pi/2, the offset pi/2, and item 1 lands at the top.
        float targetAngle = -GetElementAngleRadians(index, itemButtons.Count);
        StopAllCoroutines();
        StartCoroutine(RotateTowards(targetAngle));
    }
    
    IEnumerator RotateTowards(float targetangle) {
        float from = angle;
        float to = targetangle;
        // DeltaAngle gives the signed shortest difference in degrees, from -180 to 180, so
        // rebuilding to from from keeps the turn on the short way round.
        float delta = Mathf.DeltaAngle(from*Mathf.Rad2Deg, to*Mathf.Rad2Deg);
        to = from + delta*Mathf.Deg2Rad;

        float start = Time.realtimeSinceStartup;
        float end = start + rotateDuration;
        while (Time.realtimeSinceStartup < end) {
            float t = Mathf.InverseLerp(start, end, Time.realtimeSinceStartup);
            angle = Mathf.SmoothStep(from, to, t);
            RepositionItemButtons(-angle);
            yield return null;
        }
        // Ends on the requested angle, which may differ from to by whole turns; buttons land in
        // the same places either way.
        angle = targetangle;
        RepositionItemButtons(-angle);
    }
    
    public void RotateTowardsInstantly(int index) {
        angle = -GetElementAngleRadians(index, itemButtons.Count);
        RepositionItemButtons(-angle);
    }
}
