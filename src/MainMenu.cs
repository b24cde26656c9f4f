/*
 * Drives the main menu as a ring of icon buttons built on RotatingMenu, which supplies
 * itemButtons, mainButton and Selection. Start creates the buttons and stores, per button, a label
 * key and a handler in two dictionaries. Select moves the highlight, plays a rotate sound for
 * nearby targets, and writes the localized label into the central button, adjusting its size for
 * some long words. The central button then runs the selected button's handler, gated by
 * inputEnabled and by selectDelay after the last selection. The music entry cycles
 * MusicManager.Mute through 0, 1 and 2, and the language entry cycles through the supported
 * languages.
 */
using UnityEngine;
using SmartLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


public class MainMenu : RotatingMenu
{
	public LevelGroupMenu levelGroupMenu;
	public LevelPackMenu levelPackMenu;
	public InfoMenu infoMenu;
	public StoreMenu storeMenu;
	public SplashMenu splashMenu;
	public TitleMenu titleMenu;
	public ResetMenu resetMenu;
	
	public string normalItemSprite = "optional_graphic";
	public string activeItemSprite = "active_graphic";
	public const string playIconSprite = "play_icon";
	public const string musicIconSprite = "sound_icon";
	public const string musicMuteIconSprite = "sound_icon_mute";
	public const string musicSFXIconSprite = "sound_icon_sfx";
	public const string controlsIconSprite = "controls_icon";
	public const string infoIconSprite = "credits_icon";
	public const string everyplayIconSprite = "everyplay_icon";
	public const string storeIconSprite = "shopcart_icon";
	public const string languageIconSprite = "icon_language";
	public const string playServiceIcon = "icon_achievements";
	public const string leaderboardsIcon = "icon_resettimes";

	public Transform labelTransform;
	/// <summary>
	/// Set in Start to the same Transform reference as labelTransform, so assigning it back does
	/// not undo scale changes; the reset to 72 in Select does that.
	/// </summary>
	private Transform cachedLabelTransform;//cached original label transform
	
	public AudioClip menuTrack;
	/// <summary>
	/// Label per ring button; Select turns it into a Key by removing spaces, so each label must
	/// match a Key member name.
	/// </summary>
	private Dictionary<GameObject, string> labels;
	private Dictionary<GameObject, UIEventListener.VoidDelegate> handlers;
	private bool rotating = false;
	/// <summary>
	/// False until the first Select in Start finishes, so that call does not trigger the play
	/// handler.
	/// </summary>
	private bool initialSelectionDone = false;
	/// <summary>
	/// Stays false until inputDelay has passed after Start, so a press that opened the menu is not
	/// taken as a selection.
	/// </summary>
	private bool inputEnabled = false;
	
	private float inputDelay = 0.26f;
	[SerializeField] private float selectDelay = 0.2f;
	private LanguageManager thisLanguageManager;
	private List<SmartCultureInfo> availableLanguages;
	/// <summary>
	/// Index into availableLanguages; Start sets it to the loaded culture, or -1 if not found, so
	/// the next press moves to 0.
	/// </summary>
	private int languageCounter = 1;
	/// <summary>
	/// Time of the last selection, used to ignore main-button clicks and language changes within
	/// selectDelay.
	/// </summary>
	private float lastSelect;
	
	private void EnableInput()
	{
		inputEnabled = true;
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// Paired with the removal in OnDisable so the handler is attached only while the menu is
		// active.
		LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;
	}
	
	public void Enable()
	{
		NGUITools.SetActive(gameObject, true);
		base.OnEnable();
	}
	
	protected override void Start()
	{
		base.Start();
		cachedLabelTransform = labelTransform;
		
		labels = new Dictionary<GameObject, string>();
		handlers = new Dictionary<GameObject, UIEventListener.VoidDelegate>();
		
		// initialize language manager
		thisLanguageManager = LanguageManager.Instance;
		if (thisLanguageManager.NumberOfSupportedLanguages > 0)
		{
			availableLanguages = thisLanguageManager.GetSupportedLanguages();
			// Starting from the current culture means the first language press moves to the next
			// language, not back to the first.
			languageCounter = availableLanguages.FindIndex(c => c.languageCode == thisLanguageManager.CurrentlyLoadedCulture.languageCode);
		}

		// Button order sets the Selection index: 0 is Play, through 6 for Controls.
		GameObject playButton = AddItemButton(string.Empty, normalItemSprite, OnItemClick, playIconSprite);
		labels.Add(playButton, "Play");
		handlers.Add(playButton, OnPlay);
		
		GameObject musicButton = AddItemButton(string.Empty, normalItemSprite, OnItemClick, GetMusicIconSprite());
		labels.Add(musicButton, "Music");
		handlers.Add(musicButton, OnMusic);
		
		GameObject languageButton = AddItemButton(string.Empty, normalItemSprite, OnItemClick, languageIconSprite);
		labels.Add(languageButton, "Language");
		handlers.Add(languageButton, OnLanguage);
		
		
		GameObject infoButton = AddItemButton(string.Empty, normalItemSprite, OnItemClick, infoIconSprite);
		labels.Add(infoButton, "Credits");
		handlers.Add(infoButton, OnCredits);
		GameObject achievementsButton = AddItemButton(string.Empty, normalItemSprite, OnItemClick, playServiceIcon);
		labels.Add(achievementsButton, "Achievements");
		handlers.Add(achievementsButton, OnAchievements);
		
		GameObject leaderboardsButton = AddItemButton(string.Empty, normalItemSprite, OnItemClick, leaderboardsIcon);
		labels.Add(leaderboardsButton, "Leaderboards");
		handlers.Add(leaderboardsButton, OnLeaderboards);
		
		GameObject controlsButton = AddItemButton(string.Empty, normalItemSprite, OnItemClick, controlsIconSprite);
		labels.Add(controlsButton, "Controls");
		handlers.Add(controlsButton, OnControls);
		
		UIButton button = mainButton.GetComponentInChildren<UIButton>();
		UIEventListener.Get(button.gameObject).onClick += OnMainButtonClick;		

		Select(0);
		
		Invoke("EnableInput", inputDelay);
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		if (LanguageManager.Instance != null)
		{
			LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
		}
	}
	
	
	
	protected override void Update()
	{
		base.Update();
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack(gameObject);
		}
	}
	
	private void Select(int index)
	{
		rotating = true;
		// Picking the item already selected is not a rotation; the end of this method treats it as
		// a confirm.
		if(Selection == index){
			rotating = false;
		}
		// Neighbours one and two steps away are computed with wrap-around: with 7 buttons and
		// Selection 6, next is 0, nextnext 1, prev 5 and prevprev 4.
		int next = Selection+1;
		if(Selection+1 > itemButtons.Count-1){
			next = 0;
		}
		int prev = Selection-1;
		if(Selection-1 <0){
			prev = itemButtons.Count-1;
		}
		
		int nextnext = next+1;
		if(next+1 > itemButtons.Count-1){	
			nextnext = 0;
		}
		int prevprev = prev-1;
		if(prev-1 <0){	
			prevprev = itemButtons.Count-1;
		}
		
		if(next == index || index == prev)
		{
			if(SFXManager.Instance != null && rotating){
				SFXManager.Instance.PlayOneTime("Rotate");
			}
		}
		// The rotate sound plays only for targets up to two steps away in either direction.
		if(nextnext == index || index == prevprev)
		{
			if(SFXManager.Instance != null && rotating){
				SFXManager.Instance.PlayOneTime("Rotate");
			}
		}
	
		itemButtons[Selection].transform.Find("Background").GetComponentInChildren<UISprite>().spriteName = normalItemSprite;
		Selection = index;
		itemButtons[Selection].transform.Find("Background").GetComponentInChildren<UISprite>().spriteName = activeItemSprite;

		UILabel localLabel = mainButton.GetComponentInChildren<UILabel>();
		localLabel.text = labels[itemButtons[Selection]];

		// Enum.Parse throws if the label without spaces is not a Key name.
		Key key = (Key)System.Enum.Parse(typeof(Key),this.FormatStringKey(localLabel.text));
		localLabel.text = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(key));
		
		
		
		bool changedScale=false;
		// For these long labels in the listed languages the label is shrunk to 60 and raised to y
		// 34; every other case falls through to the 72 scale at y 15 below.
		if((labels[itemButtons[Selection]].ToUpper().Contains("ACHIEVEMENT"))){ 
			string lang = thisLanguageManager.CurrentlyLoadedCulture.languageCode.ToUpper();
			if(lang.Contains("FR") || lang.Contains("DE")){
				changedScale=true;
				labelTransform.localScale=new Vector3(60,60,1);
				labelTransform.localPosition=new Vector3(0,34,0);
			}else{
				labelTransform = cachedLabelTransform;
			}
		}else {
			if((labels[itemButtons[Selection]].ToUpper().Contains("MUSIC") && MusicManager.Instance.Mute==1)){ 
				string lang = thisLanguageManager.CurrentlyLoadedCulture.languageCode.ToUpper();
				if(lang.Contains("PL") || lang.Contains("PT") || lang.Contains("NL") || lang.Contains("ES")){
					changedScale=true;
					labelTransform.localScale=new Vector3(60,60,1);
					labelTransform.localPosition=new Vector3(0,34,0);
				}else{
					labelTransform = cachedLabelTransform;
				}
			}else {
				if ((labels[itemButtons[Selection]].ToUpper().Contains("LEADERBOARDS"))) {
					string lang = thisLanguageManager.CurrentlyLoadedCulture.languageCode.ToUpper();
					if (lang.Contains("PT") || lang.Contains("DE") || lang.Contains("ES") || lang.Contains("PL")) {
						labelTransform.localScale = new Vector3(60, 60, 1);
						labelTransform.localPosition = new Vector3(0, 34, 0);
						changedScale = true;
					} else {
						labelTransform = cachedLabelTransform;
					}
				}
			}
		}
		if(!changedScale){
			labelTransform.localScale=new Vector3(72,72,1);
			labelTransform.localPosition=new Vector3(0,15,0);
		}

		
		// The music label shows the current mode instead of the generic name: 0 on, 1 sound
		// effects, 2 off.
		if (key == Key.Music)
		{
			int mute = MusicManager.Instance.Mute;
			if (mute == 0)
			{
				localLabel.text = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(Key.MusicOn));
			}
			if (mute == 1)
			{
				localLabel.text = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(Key.MusicSFX));
			}
			if (mute == 2) 
			{
				localLabel.text = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(Key.MusicOff));
			}
				
		}
		// After the first selection, tapping the already selected button activates it; any real
		// move stamps lastSelect, which blocks the central button for selectDelay.
		if(initialSelectionDone && !rotating){
			OnMainButtonClick(gameObject);
		}else{
			lastSelect = Time.time;
		}
		initialSelectionDone = true;
	}
	
	string FormatStringKey(string keyWithSpaces)
	{
		return Regex.Replace(keyWithSpaces, @"\s+", "");
	}
	
	void OnItemClick(GameObject obj)
	{
		if(inputEnabled)
		{
			Select(itemButtons.IndexOf(obj));
		}
	}
	
	public void Forward()
	{
		if(inputEnabled)
		{
			// Wraps from the last button to 0.
			Select((Selection+1) % itemButtons.Count);
		}
	}
	
	public void Reverse()
	{
		if(inputEnabled)
		{
			if(Selection > 0)
			{
				Select(Selection - 1);
			}
			else
			{
				Select(itemButtons.Count - 1);
			}
		}
	}
	
	private void OnMainButtonClick(GameObject obj)
	{
		// Ignores clicks until input is enabled and selectDelay has passed since the last move, so
		// a rotation and a click landing together do not fire the handler.
		if(inputEnabled && Time.time > (lastSelect + selectDelay))
		{		
			if(SFXManager.Instance != null){
				SFXManager.Instance.PlayOneTime("Confirm");
			}
			// Runs the handler stored for the button now selected, passing the clicked object.
			handlers[itemButtons[Selection]](obj);
		}
	}
	
	private void OnBack(GameObject obj)
	{
		if(inputEnabled)
		{
			GoBack(obj);
		}
	}
	
	private void GoBack(GameObject obj)
	{
		if(inputEnabled)
		{
			if(SFXManager.Instance){
				SFXManager.Instance.PlayOneTime("Confirm");
			}
			NGUITools.SetActive(gameObject, false);
			titleMenu.Enable();
		}
	}
	
	private void OnPlay(GameObject obj)
	{
		NGUITools.SetActive(gameObject, false);
		levelPackMenu.Enable();
		MusicManager.Instance.Shuffle();
	}
	
	private void OnShop(GameObject obj)
	{
		NGUITools.SetActive(gameObject, false);
		storeMenu.Enable(LevelManager.Instance.mainContent);
	}
	
	
	
	private void OnMusic(GameObject obj)
	{
		// Cycles 0, 1, 2 and back to 0, then refreshes the icon and the label to the new mode.
		MusicManager.Instance.Mute = (MusicManager.Instance.Mute+1)%3;
		UISprite icon = itemButtons[Selection].transform.Find("Image").GetComponentInChildren<UISprite>();
		icon.spriteName = GetMusicIconSprite();
		
		UILabel localLabel = mainButton.GetComponentInChildren<UILabel>();
		int mute = MusicManager.Instance.Mute;
		if (mute == 0)
		{
			localLabel.text = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(Key.MusicOn));
		}
		if (mute == 1)
		{
			localLabel.text = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(Key.MusicSFX));
		}
		if (mute == 2) 
		{
			localLabel.text = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(Key.MusicOff));
		}
		
	}
	
	private void OnLanguage(GameObject obj)
	{
		// Debounced with the same timestamp as selection, so one press cannot switch languages
		// twice.
		if(Time.time < (lastSelect + selectDelay)){
			return;
		}
		lastSelect = Time.time;
		
		// Advances and wraps to the first language after the last.
		if (languageCounter < availableLanguages.Count-1)
		{
			languageCounter++;
		}
		else
		{
			languageCounter = 0;
		}
		thisLanguageManager.ChangeLanguage(availableLanguages[languageCounter]);
		
		UILabel localLabel = mainButton.GetComponentInChildren<UILabel>();
		// The label is rewritten right away in the newly loaded language.
		localLabel.text = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(Key.Language));
		

	}
	
	/// <summary>
	/// Called by LanguageManager on any language change, and always rewrites the central label with
	/// the "Language" text.
	/// </summary>
	void OnLanguageChanged(LanguageManager thisLanguageManager)
	{
		UILabel localLabel = mainButton.GetComponentInChildren<UILabel>();
		string value = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(Key.Language));

		// If the first lookup finds no label, the lookup and text are fetched again and assigned.
		if (localLabel != null)
		{
			localLabel.text = value;
		}
		else
		{
			localLabel = mainButton.GetComponentInChildren<UILabel>();
			value = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(Key.Language));
			localLabel.text = value;
		}

	}
	
	string GetMusicIconSprite()
	{
		int mute = MusicManager.Instance.Mute;
		if(mute==0){
			return musicIconSprite;
		}
		if(mute==1){
			return musicSFXIconSprite;
		}
		if(mute==2){
			return musicMuteIconSprite;
		}
		// Any mute value other than 0, 1 or 2 shows the normal sound icon.
		return musicIconSprite;
	}
	
	private void OnControls(GameObject obj)
	{
		// The menu hides while the localized controls image is shown, and the callback reactivates
		// it when the splash finishes.
		NGUITools.SetActive(gameObject, false);
		Action action = () => 
		{
			NGUITools.SetActive(gameObject, true);
		};
		
		splashMenu.Enable(thisLanguageManager.GetTexture("Localization.ControlsSplashTouch"), action);
		
	}
	
	private void OnCredits(GameObject obj)
	{
		NGUITools.SetActive(gameObject, false);
		NGUITools.SetActive(infoMenu.gameObject, true);
	}
	
	public void OnAchievements(GameObject objc)
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI ();
	}
	public void OnLeaderboards(GameObject objc)
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI ();
	}
	#region Xbox Controller

	/// <summary>
	/// Swiping left moves forward and swiping right moves back.
	/// </summary>
	void OnSwipeLeft()
	{
		Forward();
	}
	
	void OnSwipeRight()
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
		OnMainButtonClick(gameObject);
	}
	
	void OnCancel()
	{
		OnBack(gameObject);
	}
	#endregion
}
