/*
 * Shows the wheel of level collections inside the pack chosen in LevelPackMenu. That menu's
 * menuSelection picks a slice of LevelManager's collections: pack 1 starts at collection 1, pack 2
 * at collection 7. Selection is a local index and is mapped to a collection by adding that offset.
 * Enable(group) reskins the wheel, rebuilds the buttons, keeps Selection in range and selects it.
 * Confirming opens LevelSelectMenu at level 0, and back rebuilds LevelPackMenu.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using SmartLocalization;
public class LevelGroupMenu : RotatingMenu
{
	public MainMenu mainMenu;
	public LevelSelectMenu levelSelectMenu;
	public LevelPackMenu levelPackMenu;
	public StoreMenu storeMenu;
	public GameObject  backButton;
	public UILabel titleLabel;
	public UILabel captionLabel;
	/// <summary>
	/// These three sprite names are set by Enable according to the group.
	/// </summary>
	public string selectedItemSprite;
	public string outerringSprite;
	public string halfcircleSprite;

	public const string completedItemSprite = "completed_graphic";
	public const string uncompletedItemSprite = "uncomplete_graphic";
	public const string lockedItemSprite = "locked_graphic";
	public const string lockedIconSprite = "lock_icon";
	
	/// <summary>
	/// NGUI colour codes that GetText writes as a "[rrggbb]" prefix in front of the title.
	/// </summary>
	public const string selectedTextColor = "ffffff";
	public const string completedTextColor = "ffffff";
	public const string uncompletedTextColor = "ffffff";
	public const string lockedTextColor = "06262e";

	public const string titleFormat = "{0}";
	/// <summary>
	/// With progress 12 of 25 this gives " 12/25".
	/// </summary>
	public const string captionFormat = " {0}/{1}";

	/// <summary>
	/// False while Enable runs so the first Select is silent; Select sets it true afterwards.
	/// </summary>
	private bool mayPlaySound;

	[SerializeField]
	private float selectDelay = 0.2f;

	private LanguageManager thisLanguageManager;
	private int packnumber;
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
		
		// Escape acts as back on every frame the menu updates.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack(gameObject);
		}
	}

	/// <summary>
	/// Trims trailing digits 1-6, then removes all whitespace: "Group 3" becomes "Group", the
	/// localization key stem.
	/// </summary>
	private string FormatLevelString(string str)
	{
		char[] chars = {'1','2','3','4','5','6'};
		str = str.TrimEnd(chars);
		return Regex.Replace(str, @"\s+", string.Empty);
	}
	public void Enable(int group ) {
		// Group 1 gets the default skin with a blue back button, group 2 the DLC skin with a red
		// one; any other value leaves the sprites as they were.
		if (group == 1) {
			selectedItemSprite = "active_graphic";
			outerringSprite = "outerring";
			halfcircleSprite = "halfcircle";
			backButton.GetComponent<BackButtonColor>().SetBlue();
		}
		if (group == 2) {
			selectedItemSprite = "hoverbutton_dlc";
			outerringSprite = "outerring_dlc";
			halfcircleSprite = "halfcircle_dlc";
			backButton.GetComponent<BackButtonColor>().SetRed();
		}
		if (group == 1|| group ==2) {
			//This code is for changing the design of the levelgroups based on the DLC / color
			transform.Find("wheel outer").GetComponent<UISprite>().spriteName = outerringSprite;
			transform.Find("Main Button").transform.Find("Button").GetComponent<UISprite>().spriteName = halfcircleSprite;
		}


		NGUITools.SetActive(gameObject, true);
		mayPlaySound = false;
		base.OnEnable();
		ClearItemButtons();
		LevelManager manager = LevelManager.Instance;

		// Brings Selection into the slice size, 6 for pack 1 and 3 for pack 2; e.g. 7 becomes 1 in
		// pack 1.
		if (levelPackMenu.menuSelection == 1) {
			Selection = Selection % 6;
		} 
		else if (levelPackMenu.menuSelection == 2) {
			Selection = Selection % 3;
		}

		// Clamped against the total collection count, not the slice size.
		if (Selection >= manager.GetLevelCollectionCount())
		{
			Selection = manager.GetLevelCollectionCount() - 1;
		}

		// Start index of the slice: 1 for pack 1 and 7 for pack 2. Pack 1 stops before 7, so it
		// shows collections 1-6; pack 2 runs to the end.
		int i = 0;
		if (levelPackMenu.menuSelection == 1) {
			i = 1;
		} else if (levelPackMenu.menuSelection == 2) {
			i = 7;
		}

		for (; i < manager.GetLevelCollectionCount() ; i++) {
			if (levelPackMenu.menuSelection == 1 && i == 7) {
				break;
			}
			LevelCollection collection = manager.GetLevelCollection(i);

			// A locked collection gets no text, the locked background and the lock icon, and its
			// label is disabled.
			string label = collection.IsLocked ? string.Empty : GetText(collection, false);
			string backgroundSprite = GetSprite(collection);
			string sprite = collection.IsLocked ? lockedIconSprite : null;
			GameObject item = AddItemButton(label, backgroundSprite, OnItemClick, sprite);

			if (collection.IsLocked)
			{
				item.GetComponentInChildren<UILabel>().enabled = false;
			}
		}

		// Silent because mayPlaySound is still false; the old and new index are the same here, so
		// it just redraws that item as selected.
		Select(Selection);
		
		// The on-screen back button is shown only for the touch input device.
		if(InControl.InputManager.ActiveDevice.Name == TouchProfile.NAME)
			NGUITools.SetActive(backButton, true);
	}
	
	public void Disable()
	{
		NGUITools.SetActive(gameObject, false);
	}
	
	/// <summary>
	/// Restores the previous item's sprite and text from its collection (Selection plus the pack
	/// offset) before Selection changes, then highlights the new one.
	/// </summary>
	private void Select(int index)
	{
		if (SFXManager.Instance != null && mayPlaySound == true)
		{
			SFXManager.Instance.PlayOneTime("Rotate");
		}

		mayPlaySound = true;
		LevelCollection collection = LevelManager.Instance.GetLevelCollection(Selection); // the last one
		if (levelPackMenu.menuSelection == 1) {
			collection = LevelManager.Instance.GetLevelCollection(Selection + 1); // the last one
		} else if (levelPackMenu.menuSelection == 2) {
			collection = LevelManager.Instance.GetLevelCollection(Selection + 7); // the last one
		}
		// setup last button
		itemButtons[Selection].transform.Find("Background").GetComponentInChildren<UISprite>().spriteName
			= GetSprite(collection);
		itemButtons[Selection].GetComponentInChildren<UILabel>().text = GetText(collection, false);


		// setup new button
		Selection = index;

		if (levelPackMenu.menuSelection == 1) {
			collection = LevelManager.Instance.GetLevelCollection(index + 1);// the current one
		} else if (levelPackMenu.menuSelection == 2) {
			collection = LevelManager.Instance.GetLevelCollection(index + 7);// the current one
		}

		// selected item
		itemButtons[Selection].transform.
			Find("Background").
			GetComponentInChildren<UISprite>().
			spriteName = selectedItemSprite;
		itemButtons[Selection].GetComponentInChildren<UILabel>().text = GetText(collection, true);

		// title label
		thisLanguageManager = LanguageManager.Instance;
		// The last character of the title is a possible number: "Group 3" gives suffix "3" and key
		// "Group", so the title is localized "Localization.Group" followed by " 3". A suffix
		// without a digit 1-6 becomes empty.
		string titleKey = collection.title;
			string numberSuffix = titleKey.Substring(titleKey.Length-1);
			titleKey = FormatLevelString(collection.title);
		numberSuffix = numberSuffix.Replace(" ", string.Empty);
		int titleNumber =0;
		if (numberSuffix.Contains("1") || numberSuffix.Contains("2") || numberSuffix.Contains("3") || numberSuffix.Contains("4") || numberSuffix.Contains("5") || numberSuffix.Contains("6")) {
			titleNumber = Convert.ToInt32(numberSuffix);
			}
		if (titleNumber >= 1 && titleNumber <= 6) {
			numberSuffix = titleNumber.ToString();
		} 
		else {
			numberSuffix = string.Empty;
		}
		// Pack 2 titles are not localized: the stripped key plus a "Levels" line.
		if(levelPackMenu.menuSelection == 2){
			titleLabel.text =  string.Empty + titleKey + "\nLevels";
		}else {

			titleLabel.text = string.Format(titleFormat,thisLanguageManager.GetTextValue("Localization."+titleKey) + " " +numberSuffix);
		}
		// caption label
		captionLabel.text = thisLanguageManager.GetTextValue("Localization.Completed")+ string.Format(captionFormat, collection.Progress, collection.Length);
	}
	
	// events
	private void OnItemClick(GameObject obj)
	{
		// A first tap selects and records the time; a tap on the same item confirms only after
		// selectDelay has passed, so a fast double tap does not select and confirm together.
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
		// Wraps forward past the last item to 0.
		Select((Selection + 1) % itemButtons.Count);
	}

	public void Reverse()
	{
		// Wraps backward from 0 to the last item.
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

		// Uses the same pack offset as Select to find the chosen collection.
		LevelCollection selection = LevelManager.Instance.GetLevelCollection(Selection); 
		if (levelPackMenu.menuSelection == 1) {
			selection = LevelManager.Instance.GetLevelCollection(Selection + 1); 
		} else if (levelPackMenu.menuSelection == 2) {
			selection = LevelManager.Instance.GetLevelCollection(Selection + 7); 
		}
		Disable();
 		// Level select always opens at level index 0.
 		levelSelectMenu.Enable(selection,0);

	}
	
	private void OnBack(GameObject obj)
	{
		// cancel
		if (SFXManager.Instance != null)
		{
			SFXManager.Instance.PlayOneTime("Cancel");
		}
		
		// Reactivates the pack menu and rebuilds it before this menu hides.
		NGUITools.SetActive(levelPackMenu.gameObject, true);
		levelPackMenu.Enable();
		Disable();
	}
	
	/// <summary>
	/// Order of precedence: locked, then completed, otherwise uncompleted.
	/// </summary>
	private string GetSprite(LevelCollection levels)
	{
		string sprite = uncompletedItemSprite;
		if (levels.IsLocked)
		{
			sprite = lockedItemSprite;
		}
		else if (levels.Completed)
		{
			sprite = completedItemSprite;
		}

		return sprite;
	}
	
	/// <summary>
	/// Selected items use the selected colour, then locked and completed colours; any other item
	/// keeps selectedTextColor.
	/// </summary>
	private string GetText(LevelCollection levels, bool selected)
	{
		string color = selectedTextColor;
		if (selected)
		{
			color = selectedTextColor;
		}
		else if (levels.IsLocked)
		{
			color = lockedTextColor;
		}
		else if (levels.Completed)
		{
			color = completedTextColor;
		}
		
		return string.Format("[{0}]{1}", color, levels.title);
	}
	
	// other controls
	void OnSwipeLeft() { Forward(); }
	void OnSwipeRight() { Reverse(); } // alternative controls
	void OnNext() { Forward(); }
	void OnPrevious() { Reverse(); }
	
	void OnConfirm() { OnMainButtonClick(gameObject); }
	void OnCancel() { OnBack(gameObject); }
}
