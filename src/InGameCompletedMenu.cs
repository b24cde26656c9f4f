using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using SmartLocalization;

/**
 * Script that is activated on the inGameComplete when the controller/keyboard button are pressed or clicked
 * each button has their own inspector attributes, would be easier to add a button in Editor
 */
public class InGameCompletedMenu : RotatingMenu
{		
	public UnityEngine.Camera backgroundCamera;
	public InGameButtons inGameButtons;
	public LevelSelectMenu levelSelectMenu;
	
	public StoreMenu storeMenu;	
	public SplashMenu splashMenu;
	
	// ingame completed menu main labels
	public UILabel numberLabel;
	public UILabel titleLabel;
	public UILabel captionLabel;
	public UILabel elapsedTimeLabel;
	// will show the sprite icon of the badge and it gets awarded to by the player 
	public UISprite awardSprite;
	
	// sprites that reference to the sprite atlas
	public const string nextLevelIconSprite = "next_icon";
	public const string restartIconSprite = "retry_icon";
	public const string levelsIconSprite = "exit_icon";
	public const string storeIconSprite = "shopcart_icon";
	
	private const string titleLabelFormat = "{0}";
	private const string bestTimeLabelFormat = ": {0:0.00}";
	private const string currentTimeLabelFormat = "{0:0.00}";
	private const string timeLimitFormat = "{0:0.00}";
	
	// determines the award sprite shown with string.
	private const string goldAwardSprite = "medal_gold";
	private const string silverAwardSprite = "medal_silver";
	private const string bronzeAwardSprite = "medal_bronze";
	
	// sub window that shows the time limit for each badge you get.
	public UILabel currentTimeLabel;
	public UILabel goldTimeLabel;
	public UILabel silverTimeLabel;
	public UILabel bronzeTimeLabel;
	
	// dictionary holding the handler for each item button
	private Dictionary<GameObject, UIEventListener.VoidDelegate> handlers;
	
	// dictionary for the text label in the buttons
	private Dictionary<GameObject, string> labels;
	
	private bool
		rotating;
	
	private Vector3 awardSpriteScale;
	
	/**
	 * Delay time when transitioning between menu, was made for sound.
	 */
	private const float
		delay = 0.01f;
	
	private GameObject storeButton;
	
	public AudioClip preferredMusicTrack;
	public string itemBackgroundSprite = "optional_graphic";
	public string itemBackgroundActiveSprite = "active_graphic";
	
	private SmartLocalization.LanguageManager thisLanguageManager;
		
	// Use this for initialization.
	void Awake() 
	{
		thisLanguageManager = LanguageManager.Instance;
		// creates the dictionaries for the button labels and handlers
		labels = new Dictionary<GameObject, string>();
		handlers = new Dictionary<GameObject, UIEventListener.VoidDelegate>();
		
		// creates the item buttons of the menu
		GameObject itemButton;
		itemButton = AddItemButton(string.Empty, this.itemBackgroundSprite,
			this.OnItemClick,
			nextLevelIconSprite);
		labels.Add(itemButton, "Next");
		handlers.Add(itemButton, this.OnNextLevel);
		
		itemButton = AddItemButton(string.Empty, this.itemBackgroundSprite,
			this.OnItemClick,
			restartIconSprite);
		labels.Add(itemButton, "Restart");
		handlers.Add(itemButton, this.OnRestart);
		
		if(LevelManager.Instance.mainContent != null && LevelManager.Instance.mainContent.IsLocked) {
			storeButton = AddItemButton(string.Empty, this.itemBackgroundSprite,
				this.OnItemClick,
				storeIconSprite);
			labels.Add(storeButton, "Unlock Full\nGame");
			handlers.Add(storeButton, this.OnShop);
		}
		
		itemButton = AddItemButton(string.Empty, this.itemBackgroundSprite,
			this.OnItemClick, 
			levelsIconSprite);
		labels.Add(itemButton, "Levels");
		handlers.Add(itemButton, this.OnLevels);
		
		// Onclick sets the button on the inGameCompleMenu to be used when button is pressed.
		UIEventListener.Get(this.mainButton.gameObject).onClick = OnMainButtonClick;
		
		awardSpriteScale = awardSprite.transform.localScale;
	}
	
	protected override void Update() {
		base.Update();
		if(storeButton != null && !LevelManager.Instance.mainContent.IsLocked) {
			// removes the store button if it has already been bought
			RemoveItemButton(storeButton);
		}
		
		// Sets the keyboard buttons that takes you back to the level select screen, and will keep you paused on the level
		if(Input.GetKeyDown(KeyCode.Escape) || ControllerInputMapper.GetCancelButton())
		{
			OnLevels(base.gameObject);
		}
	}
	
	/*
	 * Function that can be called everytime something wants to enable the menu
	 * Activates the gameobject in dynamic labels and new ones are spawned
	 */
	public void Enable()
	{
		// sets the menu to true in the hierachy and makes it possible for the user to see it.
		NGUITools.SetActive(this.gameObject, true);
		RotateTowardsInstantly(0);
		Select(0);
		
		LevelManager lm = LevelManager.Instance;
		lm.IsLevelPauzed = true;
		
		// creates the level info
		LevelInfo level = lm.CurrentLevel;
		numberLabel.text = lm.CurrentLevel.number;
		titleLabel.text = string.Format(titleLabelFormat, lm.CurrentLevel.name);
		goldTimeLabel.text = string.Format(timeLimitFormat, level.timeLimitGold);
		silverTimeLabel.text = string.Format(timeLimitFormat, level.timeLimitSilver);
		bronzeTimeLabel.text = string.Format(timeLimitFormat, level.timeLimitBronze);
		this.UpdateBestTime();
		if(SteamCloud.GetInstance() != null) {
			SteamCloud.GetInstance().writeToSystem();
		}
	}
	
	
	/**
	 * Format the spaces before and after a word in the string
	 * @param keyWithSpaces is the string that the formatting is done on. E.g: " Start " becomes "Start"
	 * @return the new formatted string
	 */
	private string FormatStringKey(string keyWithSpaces) {
		return Regex.Replace(keyWithSpaces, @"\s+", String.Empty);
	}
	
	/**
	* Creates the new level info and grants the awards if new rounds are better than the previous
	*/
	private void UpdateBestTime()
	{
		LevelInfo level = LevelManager.Instance.CurrentLevel;
		float time = LevelTimer.Instance.Elapsed;
		
		if(!level.Completed || level.BestTime == 0.0f || level.BestTime > time) {
			level.Completed = true;
			level.BestTime = time;
			
			bool awardChanged = InGameCompletedMenu.GrantAward(level, time);
			if(awardChanged) {
				awardSprite.transform.localScale = awardSpriteScale * 20;
				TweenScale.Begin(awardSprite.gameObject, 0.5f, awardSpriteScale);
			}
			
			PlayerPrefs.Save();
		}
		
		currentTimeLabel.text = string.Format(currentTimeLabelFormat, time);
		Debug.Log(string.Format(currentTimeLabelFormat, time));
		captionLabel.text = thisLanguageManager.GetTextValue("Localization.BestTime") + string.Format(bestTimeLabelFormat, level.BestTime);
		InGameCompletedMenu.SetAwardSprite(awardSprite, level.Award);
	}
	
	/**
		* Grants the award if the time is smaller than the time goal time limit
		* @param level The level that you are on
		* @param time is the time that is wanted to see if the user can get the award
		* @return Returns a bool if a award was granted or not
		*/
	private static bool GrantAward(LevelInfo level, float time)
	{
		LevelInfo.AwardType award = LevelInfo.AwardType.None;
		
		if(time <= level.timeLimitGold)
		{
			
			if(SFXManager.Instance != null) {
				SFXManager.Instance.PlayOneTime("GoldMedal");
			}
			award = LevelInfo.AwardType.Gold;
		}
		else if(time <= level.timeLimitSilver)
		{
			if(SFXManager.Instance != null) {
				SFXManager.Instance.PlayOneTime("SilverMedal");
			}
			award = LevelInfo.AwardType.Silver;
		}
		else if(time <= level.timeLimitBronze)
		{
			if(SFXManager.Instance != null) {
				SFXManager.Instance.PlayOneTime("BronsMedal");
			}
			award = LevelInfo.AwardType.Bronze;
		}
		
		bool awardChanged = award != level.Award;
		
		level.Award = award;
		return awardChanged;
	}
	
	/**
		* Sets weither the award the player in the badge icon sprite
		* @param sprite is the icon sprite in the game.
		* @param award is the type of award you have gotten.
		*/
	private static void SetAwardSprite(UISprite sprite, LevelInfo.AwardType award)
	{
		switch(award)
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
				Debug.Log("TEST");
				sprite.enabled = false;
				break;
		}
	}
	
	/*
	 * Disables the inGameCompleteScreen
	 */
	public void Disable()
	{
		if(backgroundCamera != null) {
			backgroundCamera.enabled = true;
		}
	
		NGUITools.SetActive(this.gameObject, false);
	}
	
	private Key GetCorrectKey(string text) {
		text = FormatStringKey(text);
		
		foreach(string listKey in System.Enum.GetNames(typeof(Key))) {
			if (text == listKey) {
				return (Key) System.Enum.Parse(typeof(Key), text);
			}
		}
		return Key.none;
	}
	
	/*
	 * Function for setting the main button to active from the parameter index as an int
	 * will not rotate on the same position of the selection number
	 */
	private void Select(int index)
	{
		rotating = true;
		if(Selection == index)
		{
			rotating = false;
		}
		if(SFXManager.Instance != null && rotating) {
			SFXManager.Instance.PlayOneTime("Rotate");
		}
		
		itemButtons[Selection].transform.Find("Background").GetComponentInChildren<UISprite>().spriteName = this.itemBackgroundSprite;
		Selection = index;
		itemButtons[Selection].transform.Find("Background").GetComponentInChildren<UISprite>().spriteName = this.itemBackgroundActiveSprite;
		mainButton.GetComponentInChildren<UILabel>().text = labels[itemButtons[Selection]];
		mainButton.GetComponentInChildren<UILabel>().text = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(GetCorrectKey(labels[itemButtons[Selection]])));
	}
	
	/*
	 * the click function on the user interface
	 * pf the specific gameobject will let you be redirected from the inGameScreen to the different functions.
	 */
	private void OnItemClick(GameObject obj)
	{
		int index = itemButtons.IndexOf(obj);
		if(index != Selection)
		{
			Select(index);
		}
		else
		{
			OnMainButtonClick(base.gameObject);
		}
	}
	
	private void OnMainButtonClick(GameObject obj)
	{
		handlers[itemButtons[Selection]](obj);
	}
	
	/*
		* changes the forward selection of the objects.
		*/
	public void Forward()
	{
		Select((Selection + 1) % itemButtons.Count);
	}
	
	/*
		* changes the reverse selection of the objects.
		*/
	public void Reverse()
	{
		if(Selection > 0) {
			Select(Selection - 1);
		} else {
			Select(itemButtons.Count - 1);
		}
	}
	
	/*
	 * Resume function that initializes and disables all possible screen
	 * when entering the game and is paused, unless there is a splashscreen
	 */
	private void OnResume(GameObject obj)
	{
		Disable();
		inGameButtons.Enable();
		inGameButtons.UnPauzeGame();
	}
	
	/*
	 * Only called when you want to restart the level from the level select screen,
	 * but does not show the ingameButtons, instead it shows the splashscreen
	 * if there was splashscreen for the specific level.
	 */
	private void OnResumeRestart(GameObject obj)
	{
		Debug.Log("OnResumeRestart called");
		this.Disable();
		
		if (!this.splashMenu.splashEnabled)
			this.backgroundCamera.enabled = false;
	}
	
	/*
	 * Gets called when you have completed the level and want to play the next one.
	 */
	private void OnNextLevel(GameObject obj)
	{
		backgroundCamera.enabled = true;
		if(SFXManager.Instance != null) {
			SFXManager.Instance.PlayOneTime("Confirm");
		}
		
		if(LevelManager.Instance.LoadNextLevel())
		{
			OnResumeRestart(obj);
		}
		else
		{
			LevelManager.Instance.UnloadLevel();
			LevelInfo level = LevelManager.Instance.CurrentLevel;
			Disable();
			
			inGameButtons.Disable();
			levelSelectMenu.Enable(level.levelCollection, level.levelCollection.IndexOf(level));
		}
	}
	
	/*
	 *  Gets called when you want to restart the level from the ingame screen buttons in the pausemenu.
	 */
	private void OnRestart(GameObject obj)
	{
		if(SFXManager.Instance != null) {
			SFXManager.Instance.PlayOneTime("Pause");
		}
		LevelManager.Instance.LoadLevel(LevelManager.Instance.CurrentLevel);
		OnResume(obj);
	}
	
	/*
		* Goes to the store 
		*/
	private void OnShop(GameObject obj)
	{
		Disable();
		storeMenu.Enable(LevelManager.Instance.mainContent);
	}
	
	/*
	 * Gets called when you want to go to the levelSelectMenu from the inGameMenu.
	 */
	private void OnLevels(GameObject obj)
	{
		if(SFXManager.Instance != null) {
			SFXManager.Instance.PlayOneTime("Cancel");
		}
		Disable();
		inGameButtons.Disable();
		LevelInfo level = LevelManager.Instance.CurrentLevel;
		levelSelectMenu.Enable(level.levelCollection, level.levelCollection.IndexOf(level));
	}

	/*
	 * Listens to swipe left from user input
	*/
	private void OnSwipeLeft()
	{
		Forward();
	}
	
	/*
	 * Listens to swipe right from user input
	*/
	private void OnSwipeRight()
	{
		Reverse();
	}
	
	/*
	 * Listens to right from the controller inputmapper with communicate with 
	 * InputManager called directions in the 2D menu
	*/
	private void OnRight()
	{
		Forward();
	}
	
	/*
	 * Listens to left from the controller inputmapper with communicate with 
	 * InputManager called directions in the 2D menu
	*/
	private void OnLeft()
	{
		Reverse();
	}
	
	/*
	 * Listens to the confirm button in the controller inputmapper, so that the currently selected button is invoked
	*/
	private void OnConfirm()
	{
		Debug.Log("OnConfirm called");
		if(SFXManager.Instance != null) {
			SFXManager.Instance.PlayOneTime("Confirm");
		}
		OnMainButtonClick(base.gameObject);
	}
	
	/*
	 * Listens to the cancel button and goes back to the level select menu.
	*/
	private void OnCancel()
	{
		if(SFXManager.Instance != null) {
			SFXManager.Instance.PlayOneTime("Cancel");
		}
		OnLevels(base.gameObject);
	}
	
	/*
	 * Starts the base menu and gets the language manager
	*/
	void Start()
	{
		base.Start();
		thisLanguageManager = LanguageManager.Instance;
	}
	
	/*
	 * Listens to the start button on the controller, the event handler has been set
	 */
	void OnStart()
	{
		OnLevels(base.gameObject);
	}
	
	void Play()
	{
		MusicManager mscMnger = MusicManager.Instance;
		if(mscMnger != null && preferredMusicTrack != null) {
			mscMnger.Play(preferredMusicTrack);
		}
	}
}
