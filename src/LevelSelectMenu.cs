/*
 * Shows one level collection as a vertical carousel of items, previews the focused level in a
 * camera viewport and starts it or opens the store. Enable rebuilds the items from the collection,
 * and the Selection setter is the single place that moves focus, plays navigation sounds and
 * reloads the preview. Forward, Reverse and item clicks first start a slide coroutine and then
 * change Selection. While a slide runs, IsDoneSliding stays false, so held buttons and swipes step
 * at most once per slideDuration. OnPlay and OnBack leave the menu through Disable, which unloads
 * the previewed level.
 */
using UnityEngine;
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;


public class LevelSelectMenu : MonoBehaviour
{

	public Camera backgroundCamera;

	public LevelPackMenu levelPackMenu;
	public LevelGroupMenu levelGroupMenu;
	public InGameButtons inGameButtons;
	public SplashMenu splashMenu;
	public StoreMenu storeMenu;
	
	public UIButton backButton;
	public UIButton levelSelectUpButton;
	public UIButton levelSelectDownButton;
	public UIButton storeButton;
	
	public LevelSelectMenuItem itemPrefab;
	public Transform itemOrigin;
	public UISprite lockedSprite;


	/// <summary>
	/// Normalized viewport rect for the preview camera; SetPreviewCameraBasedOnWidth replaces it on
	/// special aspect ratios.
	/// </summary>
	public Rect previewArea = new Rect(0.2f, 0.2f, 0.4f, 0.4f);
	public float slideDuration = 0.2f;
	/// <summary>
	/// Offset between neighbouring items; RepositionItems multiplies it by each item's slot
	/// relative to the selection.
	/// </summary>
	public Vector3 deltaPos = new Vector3(300f, 800f, 10f);
	public float deltaScale = -0.2f;

	public const string titleLabelFormat = "{0}";
	/// <summary>
	/// Appended after the localized best-time text, so a best time of 12.3 shows as ": 12.30"
	/// followed by "s".
	/// </summary>
	public const string captionLabelCompleted = ": {0:0.00}";
	public const string captionLabelUncompleted = "";
	
	private LevelCollection currentLevelCollection;

	private int selection;
	/// <summary>
	/// Mirrors selection as a float; OnItemClick subtracts it from the clicked index to get the
	/// slide distance.
	/// </summary>
	private float currentPosition;

	private const string goldAwardSprite = "medal_gold";
	private const string silverAwardSprite = "medal_silver";
	private const string bronzeAwardSprite = "medal_bronze";
	private string packname;
	private int packnumber;
	private bool isSpecialRatio;
	public AudioClip preferredMusicTrack;	
	private List<LevelSelectMenuItem> items = new List<LevelSelectMenuItem>();
	/// <summary>
	/// False while SlideRoutine runs; Forward and Reverse ignore input until it is true again.
	/// </summary>
	private bool IsDoneSliding = true;
	private const float delay = 0.01f; // delay in seconds between planet switch
	private bool upPressed = false;
	private bool downPressed = false;
	
	private LanguageManager thisLanguageManager;
	
	void Awake()
	{
		//initializes Language Manager
		thisLanguageManager = LanguageManager.Instance;
	}
	
	void OnEnable()
	{	
		// Reset on every activation so a button still held when the menu was last hidden does not
		// keep scrolling.
		upPressed = false;
		downPressed = false;
		IsDoneSliding = true;
		
		UIEventListener.Get(backButton.gameObject).onClick = OnBack;

		UIEventListener.Get(levelSelectUpButton.gameObject).onPress = OnLevelSelectUpPressed;
		UIEventListener.Get(levelSelectDownButton.gameObject).onPress = OnLevelSelectDownPressed;
		UIEventListener.Get(storeButton.gameObject).onPress = OnStore;
		
		SetPreviewCameraBasedOnWidth();
		
	}
	
	void Update()
	{		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack(gameObject);
		}
		
		// The press flags stay true while a button is held, so these calls repeat every frame, but
		// the IsDoneSliding check limits them to one step per slide.
		if(upPressed){
			Forward();
		}
		
		if(downPressed){
			Reverse();
		}
	}
	
	public void Enable(LevelCollection levels, int selection)
	{
		
		packname = levels.title;
		// These three pack titles get a red back button here and the DLC ring and sprites in
		// AddLevel.
		if(packname.Equals("Impeccaball") || packname.Equals("Impossiball") || packname.Equals("Incrediball")){
			this.backButton.GetComponent<BackButtonColor>().SetRed();
		} else {
			this.backButton.GetComponent<BackButtonColor>().SetBlue();
		}
		
		NGUITools.SetActive(gameObject, true);
		
		// Old items are destroyed before the new collection's items are added, so items always
		// matches currentLevelCollection index for index.
		RemoveAll();
		
		currentLevelCollection = levels;
		
		for (int i = 0; i < levels.Length; i++)
		{
			AddLevel(levels[i]);
		}
		
		// Keeps the earlier selection index in range before it is used on the rebuilt list, which
		// can be shorter than the previous one.
		if(this.selection >= items.Count){
			this.selection = 0;
		}
		
		items[this.selection].UnFocus();
		this.selection = selection;
		
		// Places every item with no slide offset around the new selection.
		RepositionItems(0);
		
		currentPosition = selection;
		items[selection].Focus();
		Preview();
		
		lockedSprite.enabled = levels.IsLocked;
		NGUITools.SetActive(storeButton.gameObject, levels.IsLocked);
		
	}
	
	public void Disable()
	{
		LevelManager.Instance.UnloadLevel();
		
		NGUITools.SetActive(gameObject, false);
	}
	
	string FormatStringKey(string keyWithSpaces)
	{
		return Regex.Replace(keyWithSpaces, @"\s+", "");
	}
	void AddLevel(LevelInfo level)
	{
		LevelSelectMenuItem newItem = Instantiate(itemPrefab);
		newItem.transform.parent = transform;
		newItem.transform.localScale = Vector3.one;
		
		newItem.numberLabel.text = level.number;
		
		if (level.levelCollection.name == "Demo") 
		{
			// Only Demo level names are localization keys; spaces are removed, so a name "First
			// Steps" looks up "Localization.FirstSteps".
			newItem.titleLabel.text = string.Format(titleLabelFormat, thisLanguageManager.GetTextValue("Localization."+ FormatStringKey(level.name)));
		}
		else
		{
			newItem.titleLabel.text = string.Format(titleLabelFormat, level.name);
		}		
		// Uncompleted levels get an empty caption instead of a time.
		newItem.captionLabel.text = (level.Completed) ? thisLanguageManager.GetTextValue("Localization.BestTime")+ string.Format(captionLabelCompleted, level.BestTime) + "s" : string.Empty;
		
		SetAwardSprite(newItem.awardSprite, level.Award);
		
		if(packname.Equals("Impeccaball") || packname.Equals("Impossiball") || packname.Equals("Incrediball")){
			newItem.transform.Find("wheel outer").GetComponent<UISprite>().spriteName = "outerring_dlc";
			newItem.dlc = true;
		}
		
		items.Add(newItem);
		// On special ratios the item is built smaller, and its focus and normal sizes are lowered
		// so its scale tweens stay at the reduced size.
		if(isSpecialRatio){
			newItem.transform.localScale = new Vector3(0.7f,0.7f,0.7f);
			newItem.focusedSize = new Vector3(0.9f,0.9f,0.9f);
			newItem.normalSize = new Vector3(0.7f,0.7f,0.7f);
		}
		
		// Init must run after dlc is set, because it picks the button sprites from that flag.
		newItem.Init(this);
	}
	
	static void SetAwardSprite(UISprite sprite, LevelInfo.AwardType award)
	{
		switch (award)
		{
		case LevelInfo.AwardType.Gold:
			sprite.enabled = true;
			sprite.spriteName = goldAwardSprite;
			break;
		case LevelInfo.AwardType.Silver:
			sprite.enabled = true;
			sprite.spriteName = silverAwardSprite;
			break;
		case LevelInfo.AwardType.Bronze:
			sprite.enabled = true;
			sprite.spriteName = bronzeAwardSprite;
			break;
		default:
			sprite.enabled = false;
			break;
		}
	}
	
	void RemoveAll()
	{
		for (int i = 0; i < items.Count; i++)
		{
			Destroy(items[i].gameObject);
		}
		items.Clear();
	}
	
	void RepositionItems(float t)
	{
		// Slot i-2 is placed at item Selection-4+i, wrapped by Util.Mod; the first two passes hit
		// the same items as the last two, which overwrite them. If Util.Mod wraps negatives into
		// range, with 5 items and Selection 0 items 3, 4, 0, 1, 2 end at offsets -2, -1, 0, 1, 2,
		// so the selected item sits at itemOrigin.
		for(int i = -2; i<items.Count; i++)
		{
			int s = Util.Mod(Selection - 2 + i, items.Count);
			LevelSelectMenuItem item = items[s];
			NGUITools.SetActive(item.gameObject, true);
			// t shifts every item by a fraction of deltaPos, which is how SlideRoutine animates
			// the carousel between slots.
			item.transform.localPosition = itemOrigin.localPosition+deltaPos*(i-2+t);
			if(isSpecialRatio){
				item.transform.localScale = new Vector3(0.7f,0.7f,0.7f);
			}
		}
	}
	
	public int Selection
	{
		get { return selection; }
		set
		{
			// The previous item is unfocused before the index changes.
			items[selection].UnFocus();
			// The sound follows the raw requested value, before wrapping, so stepping from the
			// last item to 0 through OnItemClick counts as moving down.
			if(selection > value){
				if(SFXManager.Instance!=null){
					SFXManager.Instance.PlayOneTime("NavigateDown");
				}
			}else if(selection < value){
				if(SFXManager.Instance!=null){
					SFXManager.Instance.PlayOneTime("NavigateUp");
				}
			}
			// Wraps values one step outside the range: -1 becomes Count-1 and Count becomes 0,
			// which Forward and Reverse rely on.
			selection = (value+items.Count)%items.Count;
			Preview();
			currentPosition = selection;
			SlideRoutine(selection);
			items[selection].Focus();
		}
	}

	public void OnItemClick(LevelSelectMenuItem item)
	{
		int index = items.IndexOf(item);
		// Moving between the first and last item across the wrap is one step; without these cases
		// the slide would travel the whole list.
		if (index == 0 && currentPosition == items.Count-1)
		{
			Slide(1f);
		}
		else if (index == items.Count-1 && currentPosition == 0)
		{
			Slide(-1f);
		}
		else
		{
			// For a non-wrapping click the slide covers the whole distance, so clicking an item
			// two slots down slides by 2.
			Slide(index - currentPosition);
		}
		Selection = index;
	}
	
	public void SetPreviewCameraBasedOnWidth(){
		bool special = Game.IsSpecialRatio();
		if(!special){
			transform.position = Vector3.zero;
		}else{
			// Narrower screens put the preview in the left half and pull the carousel left and
			// tighter.
			previewArea = new Rect(0f, 0.3f, 0.55f, 0.4f);
			deltaPos = new Vector3(210f, 600f, 10f);
			transform.localPosition = new Vector3(-230f, -20f, 0f);
			isSpecialRatio = true;
		}
	}
	
	public void Preview()
	{
		// The focused level is loaded as the backdrop behind the menu; Disable unloads it again.
		LevelManager.Instance.PreLoadLevel(currentLevelCollection[selection]);
		PreviewCamera previewCamera = LevelManager.Instance.GetPreviewCamera();
		
		if (previewCamera != null)
		{
			Camera camera = previewCamera.GetComponent<Camera>();
			// previewArea is in normalized viewport coordinates, so the preview covers the same
			// share of any screen size.
			camera.rect = previewArea;
			camera.enabled = true;
		}
	}

	public void OnPlay()
	{
		upPressed = false;
		downPressed = false;
		if (currentLevelCollection.IsLocked)
		{
			OnStore(gameObject,true);
		}
		else
		{
			Disable();
			// Starting the level is wrapped in an action so it can run either at once or after a
			// start splash closes.
			Action action = () => 
			{	
				LevelManager.Instance.LoadLevel(currentLevelCollection[Selection]);
				inGameButtons.Enable();
				inGameButtons.UnPauzeGame();

				if(MusicManager.Instance.currentTrack.Equals("SM_Title_theme")){
					MusicManager.Instance.beginPlayback(MusicManager.Instance.getNewEntryPoint());
				}

				return;
			};
			// check for starting splashes!
			if(currentLevelCollection.startSplash == null){
				action();
				return;
			}
				
			// Level numbers are parsed as integers and used 1-based: with number "3", a
			// startSplash of length 2 has no entry for it and the level starts at once, while a
			// length of 5 checks entry 2. A non-numeric number makes Convert.ToInt16 throw.
			if(currentLevelCollection.startSplash.Length<System.Convert.ToInt16(currentLevelCollection[Selection].number)){
				action();
				return;
			}
							
			if(currentLevelCollection.startSplash[System.Convert.ToInt16(currentLevelCollection[Selection].number)-1] != null){
				splashMenu.Enable(currentLevelCollection.startSplash[System.Convert.ToInt16(currentLevelCollection[Selection].number)-1], action);
			}else{
				action();	
			}
		}
	
	}

	void OnBack(GameObject obj)
	{
		upPressed = false;
		downPressed = false;
		
		if(SFXManager.Instance!=null){
			SFXManager.Instance.PlayOneTime("Cancel");
		}
		
		print("Packname: " + packname);
		
		// Tutorial packs return to the pack list; all other packs return to their group menu.
		if(packname.Contains("Tutorial")){
			this.levelPackMenu.Enable();
		}else{
			levelGroupMenu.Enable(packnumber);
		}
		Disable();
	}
	
	IEnumerator OnLevelSelectUp()
	{	
		Forward();
		yield return new WaitForSeconds(0.21f);
	}
	
	IEnumerator OnLevelSelectDown()
	{	
		Reverse();
		yield return new WaitForSeconds(0.21f);
	}
	
	void OnLevelSelectUpPressed(GameObject obj, bool state)
	{
		upPressed = state;
	}
	
	void OnLevelSelectDownPressed(GameObject obj, bool state)
	{
		downPressed = state;
	}
	
	/// <summary>
	/// The bool is only there to match the press delegate signature; the store opens on press and
	/// on release alike.
	/// </summary>
	void OnStore(GameObject obj,bool unused)
	{
		Disable();
		storeMenu.Enable(currentLevelCollection);
	}
	
	/// <summary>
	/// Focusing an item through this path changes Selection without starting a slide.
	/// </summary>
	public void OnFocus(LevelSelectMenuItem item)
	{
		int index = items.IndexOf(item);
		Selection = index;

		
	}
	
	public void Forward()
	{
		// The slide starts before Selection changes so the items move from their old slots into
		// the new ones.
		if(IsDoneSliding){
			Slide(1f);
			Selection++;
		}
	}
	
	public void Reverse()
	{
		if(IsDoneSliding){
			Slide(-1f);
			Selection--;
		}
	}
	
	void Slide(float direction)
	{
		IsDoneSliding = false;
		StartCoroutine(SlideRoutine(direction));
    }
	
	/// <summary>
	/// Real time is used so the slide still runs when the game's timeScale is zero.
	/// </summary>
	IEnumerator SlideRoutine(float direction)
	{
		float start = Time.realtimeSinceStartup;
		float end = start+slideDuration;
		do
		{
			float t = Mathf.InverseLerp(start, end, Time.realtimeSinceStartup);
			// t runs from 1 down to 0, so items begin one slot back along the direction and settle
			// into their slots.
			t = 1-t;
			RepositionItems(t*direction);
			yield return null;
		} while (Time.realtimeSinceStartup < end);
		
		// A final pass at 0 makes sure every item ends exactly in its slot whatever the last
		// frame's time was.
		RepositionItems(0);
		
		IsDoneSliding = true;
		yield break;
	}
	
	#region Xbox Controller

	/// <summary>
	/// A downward swipe moves forward and an upward swipe moves back.
	/// </summary>
	void OnSwipeDown()
	{
		Forward();
	}
	
	void OnSwipeUp()
	{
		Reverse();
	}
	
	void OnNext()
	{
		Forward();
	}
	
	void OnPrevious()
	{
		Reverse();
	}
	
	void OnConfirm()
	{
		if(SFXManager.Instance!=null){
			SFXManager.Instance.PlayOneTime("Confirm");
		}
		OnPlay();
	}
	
	void OnCancel()
	{
		OnBack(gameObject);
	}
	
	#endregion

	void Play()
	{
		MusicManager musicManager = MusicManager.Instance;
		if(musicManager != null)
		{
			if(preferredMusicTrack != null)
			{
				musicManager.Play(preferredMusicTrack);
			}
		}
	}
}
