/*
 * Shows the top wheel of three level packs: tutorial, original and irresistible. Enable builds one
 * button per LevelManager.content entry and selects the stored index. Select copies the index to
 * menuSelection, which LevelGroupMenu reads to choose its collection slice. It also switches to
 * the DLC skin for pack 2 and writes a progress caption summed over that pack's collections.
 * Confirming opens level select for the tutorials, the store or the group menu for pack 1, and the
 * group menu for pack 2. Back returns to the main menu and restarts its music.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using InControl;
using SmartLocalization;

public class LevelPackMenu : RotatingMenu
{
	public MainMenu mainMenu;
	public LevelSelectMenu levelSelectMenu;
	public LevelGroupMenu levelGroupMenu;
	public StoreMenu storeMenu;
	public GameObject backButton;
	
	public UILabel titleLabel;
	public UILabel captionLabel;

	public string selectedItemSprite ="active_graphic";
	public string halfcircleSprite="halfcircle";
	public string outerringSprite = "outerring";

	/// <summary>
	/// Indexed by button index and used both as the button label and as the title.
	/// </summary>
	private string[] titleText = {"Tutorial\nLevels", "Original\nLevels","Irresistible\nLevels"};
	public const string titleFormat = "{0}";
	public const string captionFormat= " {0}/{1}";
	public const string uncompletedItemSprite = "uncomplete_graphic";
	public const string completedItemSprite = "completed_graphic";
	public const string lockedItemSprite = "locked_graphic";
	
	private bool mayPlaySound;
	[SerializeField]
	private float selectDelay = 0.2f;
	private LanguageManager thisLanguageManager;
	public bool fakeDLCbought;
	private string captionProgressText;
	/// <summary>
	/// Mirrors Selection after every Select; LevelGroupMenu reads it to choose its offsets.
	/// </summary>
	public int menuSelection;
	public AudioClip preferredMusicTrack;

	private float lastSelect;
	protected override void Start()
	{
		base.Start();
	
		// register events
		UIEventListener.Get(mainButton.gameObject).onClick += OnMainButtonClick;
		UIEventListener.Get(backButton).onClick += OnBack;
		OnEnable();
	}
	
	protected override void Update()
	{
		base.Update();
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack(gameObject);
		}
	}

	
	private string FormatLevelString(string str)
	{
		char[] chars = {'1','2','3','4','5','6'};
		str = str.TrimEnd(chars);
		return Regex.Replace(str, @"\s+", string.Empty);
	}
	public void Enable()
	{
		NGUITools.SetActive(gameObject, true);
		mayPlaySound = false;
		base.OnEnable();
		ClearItemButtons();
		LevelManager manager = LevelManager.Instance;
				
		// Keeps the stored index valid if the content list has shrunk.
		if (Selection >= manager.content.Count)
		{
			Selection = manager.content.Count - 1;
		}

		for (int i = 0; i < manager.content.Count; i++ ) {
			LevelCollection collection = manager.GetLevelCollection(i);
			// Button 1 is shown with the locked background and lock icon only when collection 1 is
			// locked and is neither Demo nor DLC; every other button gets its title and the
			// uncompleted background.
			if (i == 1 && collection.identifier != LevelCollection.Identifier.Demo && collection.identifier != LevelCollection.Identifier.DLC && collection.IsLocked) {
				Debug.Log ("Game not bought");
				AddItemButton(string.Empty, lockedItemSprite, OnItemClick, "lock_icon");
			} else {
				AddItemButton(titleText[i], uncompletedItemSprite, OnItemClick, null);
			} 
		}

		Select(Selection);

		if(InControl.InputManager.ActiveDevice.Name == TouchProfile.NAME)
			NGUITools.SetActive(backButton, true);
	}
	
	public void Disable()
	{
		NGUITools.SetActive(gameObject, false);
	}
	
	private void Select(int index)
	{
		if (SFXManager.Instance != null && mayPlaySound == true)
		{
			SFXManager.Instance.PlayOneTime("Rotate");
		}
		
		mayPlaySound = true;
		// The old button's sprite is worked out from its own index before Selection is
		// overwritten.
		LevelCollection collection = LevelManager.Instance.GetLevelCollection(Selection); // the old selection
		// setup last button
		itemButtons[Selection].transform.Find("Background").GetComponentInChildren<UISprite>().spriteName
			= GetSprite(collection, Selection);


		// setup new button
		Selection = index;
		menuSelection = index;
		// Animated turn of the wheel to the new item.
		RotateTowards(Selection);
		collection = LevelManager.Instance.GetLevelCollection(index); // the new selection
		// Index 2 uses the DLC skin for the highlight, outer ring and main-button half circle;
		// every other index uses the default skin.
		if (Selection == 2) {
			selectedItemSprite = "hoverbutton_dlc";
			outerringSprite = "outerring_dlc";
			halfcircleSprite = "halfcircle_dlc";
		}
		else {
			selectedItemSprite = "active_graphic";
			outerringSprite = "outerring";
			halfcircleSprite = "halfcircle";
		}
		//selected item 
		itemButtons[Selection].transform.
			Find("Background").
				GetComponentInChildren<UISprite>().
			spriteName = selectedItemSprite;
		
			// //This code is for changing the design of the levelgroups based on the DLC / color
			transform.Find("wheel outer").GetComponent<UISprite>().spriteName = outerringSprite;
			transform.Find("Main Button").transform.Find("Button").GetComponent<UISprite>().spriteName = halfcircleSprite;

		
		// title label
		thisLanguageManager = LanguageManager.Instance;
		titleLabel.text = titleText[Selection];
		
		// caption label
		if(Selection == 0)
		 captionProgressText = string.Format(captionFormat, collection.Progress, collection.Length); 
		if(Selection ==1){
			int totalprogress = LevelManager.Instance.GetLevelCollection(1).Progress + LevelManager.Instance.GetLevelCollection(2).Progress 
								+ LevelManager.Instance.GetLevelCollection(3).Progress + LevelManager.Instance.GetLevelCollection(4).Progress
								+ LevelManager.Instance.GetLevelCollection(5).Progress + LevelManager.Instance.GetLevelCollection(6).Progress;
			captionProgressText = string.Format(captionFormat, totalprogress, "150"); 
		}
		if(Selection ==2){
			int totalprogress = LevelManager.Instance.GetLevelCollection(7).Progress + LevelManager.Instance.GetLevelCollection(8).Progress 
				+ LevelManager.Instance.GetLevelCollection(9).Progress;
			captionProgressText = string.Format(captionFormat, totalprogress, "75"); 
		}
		captionLabel.text = thisLanguageManager.GetTextValue("Localization.Completed")+ captionProgressText;
	}
	
	// events
	private void OnItemClick(GameObject obj)
	{
		int index = itemButtons.IndexOf(obj);
		if (index != Selection)
		{
			Select(index);
			lastSelect = Time.time;
		}
		else if (Time.time > lastSelect + selectDelay)
		{
			OnMainButtonClick(gameObject);
		}
	}
	
	// navigation
	public void Forward()
	{
		Select((Selection + 1) % itemButtons.Count);
	}

	public void Reverse()
	{
		if (Selection > 0)
		{
			Select(Selection - 1);
		}
		else
		{
			Select(itemButtons.Count - 1);
		}
	}

	private void OnMainButtonClick(GameObject obj)
	{
		// confirm
		if (SFXManager.Instance != null)
		{
			SFXManager.Instance.PlayOneTime("Confirm");
		}

		// menuSelection equals Selection after any Select, so this is the highlighted pack's
		// collection.
		LevelCollection selectedCollection = LevelManager.Instance.GetLevelCollection(menuSelection); 
		// Pack 1 opens the store when its collection is locked, otherwise the blue group menu for
		// non-tutorial collections.
		if (Selection == 1) // 1 is the premium modus
		{
			Disable();
			if (selectedCollection.IsLocked) 
			{
				storeMenu.Enable(menuSelection,LevelManager.Instance.content[Selection]);
			}
			else if (selectedCollection.identifier != LevelCollection.Identifier.Tutorials)
			{
				levelGroupMenu.Enable(1); 
			}
			
		} 
		else if (Selection == 2)  // 2 is the irrisistible modus
		{
			// Pack 2 goes straight to the red group menu without a lock check.
			Disable();
			levelGroupMenu.Enable(2);
		}
		else if (Selection == 0)  // 0 is the tutorial modus
		{
			Disable();
			// The tutorial pack skips the group menu and opens its levels at index 0.
			levelSelectMenu.Enable(selectedCollection, 0);
		}
	}
	
	private void OnBack(GameObject obj)
	{
		// cancel
		Invoke("changeToMainMusic", .01f);
		if (SFXManager.Instance != null)
		{
			SFXManager.Instance.PlayOneTime("Cancel");
		}
		
		NGUITools.SetActive(mainMenu.gameObject, true);
		Disable();
	}
	
	/// <summary>
	/// Precedence: locked, then index 2 always, then index 1 when its collection is Demo, all get
	/// the locked sprite; then completed, otherwise uncompleted.
	/// </summary>
	private string GetSprite(LevelCollection levels, int selection)
	{
		string sprite = uncompletedItemSprite;
		if (levels.IsLocked)
		{
			sprite = lockedItemSprite;
		}
		else if (selection == 2) {
			sprite = lockedItemSprite;
		}
		else if (selection == 1 && levels.identifier == LevelCollection.Identifier.Demo)
		{
			sprite = lockedItemSprite;
		}
		else if (levels.Completed)
		{
			sprite = completedItemSprite;
		}
		else
		{
			sprite = uncompletedItemSprite;
		}

		return sprite;
	}

	// other controls
	void OnSwipeLeft() { Forward(); }
	void OnSwipeRight() { Reverse(); } // alternative controls
	void OnNext() { Forward(); }
	void OnPrevious() { Reverse(); }
	
	void OnConfirm() { OnMainButtonClick(gameObject); }
	void OnCancel() { OnBack(gameObject); }
	/// <summary>
	/// Plays the preferred track only when both the manager and the clip exist.
	/// </summary>
	private void changeToMainMusic()
	{
		MusicManager manager = MusicManager.Instance;
		if (manager != null && preferredMusicTrack != null)
		{
			manager.Play(preferredMusicTrack);
		}
	}
}
