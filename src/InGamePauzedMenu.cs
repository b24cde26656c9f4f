/*
 * Drives the wheel menu shown over a running level, offering next level, restart and a return to
 * level select. Awake adds the three item buttons and, in the same order, their actions to a
 * parallel handlers list, so the selected index also picks the action to run. Enable marks the
 * level paused and fills the number, title, best time, medal limits and elapsed time labels, then
 * selects the middle item. Taps, swipes and arrow input all move the selection through Select, and
 * confirming calls handlers[Selection]. Each action hands control to LevelManager, InGameButtons
 * or LevelSelectMenu and hides this menu.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SmartLocalization;
using UnityEngine;

public class InGamePauzedMenu : RotatingMenu
{
	public Camera backgroundCamera;
	public SplashMenu splashMenu;
	public InGameButtons inGameButtons;
	public LevelSelectMenu levelSelectMenu;

	// labels
	public UILabel numberLabel;
	public UILabel titleLabel;
	public UILabel captionLabel;

	/// <summary>
	/// Kept index-aligned with itemButtons: entry i runs when item i is confirmed, so every
	/// AddItemButton call needs a matching Add here.
	/// </summary>
	private List<UIEventListener.VoidDelegate> handlers;

	// button constants
	private string[] labels = { "Next", "Restart", "Levels" };

	public string itemBackgroundSprite = "optional_graphic";
	public string itemBackgroundActiveSprite = "active_graphic";
	public const string nextLevelIconSprite = "next_icon";
	public const string restartIconSprite = "retry_icon";
	public const string levelsIconSprite = "exit_icon";
	public const string titleLabelFormat = "{0}";

	public string captionLabelCompleted = "Completed";
	public string captionLabelUncompleted = "Uncompleted";
	/// <summary>
	/// All times show two decimals, e.g. 12.345 becomes "12.35"; the best-time format starts with
	/// ": " so it can follow the localized label text.
	/// </summary>
	private const string currentTimeLabelFormat = "{0:0.00}";
	private const string timeLimitFormat = "{0:0.00}";
	private const string bestTimeLabelFormat = ": {0:0.00}";

	public UILabel currentTimeLabel;
	public UILabel goldTimeLabel;
	public UILabel silverTimeLabel;
	public UILabel bronzeTimeLabel;
	private bool rotating;
	public AudioClip preferredMusicTrack;
	private const float delay = .01f;
	private LanguageManager thisLanguageManager;

	private Key stringKey;

	// initialization
	void Awake()
	{
		// Cached here because Select and Enable both read localized text from it.
		thisLanguageManager = LanguageManager.Instance;
		handlers = new List<UIEventListener.VoidDelegate>();

		// add all buttons
		AddItemButton(string.Empty, itemBackgroundSprite, OnItemClick, nextLevelIconSprite); handlers.Add(OnNextLevel);
		AddItemButton(string.Empty, itemBackgroundSprite, OnItemClick, restartIconSprite); handlers.Add(OnRestart);
		AddItemButton(string.Empty, itemBackgroundSprite, OnItemClick, levelsIconSprite); handlers.Add(OnLevels);
		// The main button confirms whatever item is selected.
		UIEventListener.Get(mainButton.gameObject).onClick = OnMainButtonClick;

	}

	/// <summary>
	/// Overrides the base Update with an empty body, so RotatingMenu's per-frame work does not run
	/// for this menu.
	/// </summary>
	protected override void Update()
	{
	}

	//before formatting localization strings, use this function to remove spaces
	private string FormatStringKey(string keyWithSpaces)
	{
		// Collapses every whitespace run, so "Next Level" would become "NextLevel" and can match
		// an enum name.
		return Regex.Replace(keyWithSpaces, @"\s+", string.Empty);
	}

	public void Enable()
	{
		NGUITools.SetActive(gameObject, true);
		LevelManager manager = LevelManager.Instance;
		// Sets the level's paused flag before the labels are filled.
		manager.IsLevelPauzed = true;
		// main label
		numberLabel.text = manager.CurrentLevel.number;
		if (thisLanguageManager != null)
		{
			thisLanguageManager = LanguageManager.Instance;
		}
		titleLabel.text = string.Format(titleLabelFormat, manager.CurrentLevel.name);

		// description
		captionLabel.text = (thisLanguageManager.GetTextValue("Localization.BestTime"))+
			string.Format(bestTimeLabelFormat, manager.CurrentLevel.BestTime);

		// buttons
		RotateTowardsInstantly(1); // No animation for switching item.
		Select(1);
		LevelInfo info = manager.CurrentLevel;
		// The elapsed time is read once, when the menu opens.
		float currentTime = LevelTimer.Instance.Elapsed;
		// Localized text replaces the inspector defaults of these fields on every open.
		captionLabelCompleted = thisLanguageManager.GetTextValue("Localization.Completed");
		captionLabelUncompleted = thisLanguageManager.GetTextValue("Localization.Uncompleted");
	
		goldTimeLabel.text = string.Format(timeLimitFormat, info.timeLimitGold);
		silverTimeLabel.text = string.Format(timeLimitFormat, info.timeLimitSilver);
		bronzeTimeLabel.text = string.Format(timeLimitFormat, info.timeLimitBronze);
		
		currentTimeLabel.text = string.Format(currentTimeLabelFormat, currentTime);
	}
	
	/// <summary>
	/// Turns the background camera back on when one is assigned, then deactivates the menu.
	/// </summary>
	public void Disable()
	{
		if(backgroundCamera != null)
			backgroundCamera.enabled = true;
		NGUITools.SetActive(gameObject, false);
	}


	/// <summary>
	/// The rotate sound plays only when the index actually changes. The old button must be reset
	/// before Selection is overwritten, because itemButtons[Selection] still points at it.
	/// </summary>
	private void Select(int index)
	{
		rotating = true;
		if (Selection == index) rotating = false;
		if (SFXManager.Instance != null && rotating == true)
		{
			SFXManager.Instance.PlayOneTime("Rotate");
		}
		// setup last button
		itemButtons[Selection].transform.Find("Background").
			GetComponentInChildren<UISprite>().spriteName = itemBackgroundSprite;

		Selection = index;

		// setup new button
		itemButtons[Selection].transform.Find("Background").
			GetComponentInChildren<UISprite>().spriteName = itemBackgroundActiveSprite;

		// update main label
		mainButton.GetComponentInChildren<UILabel>().text = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(GetCorrectKey(labels[Selection])));
	}

	//check for the right key, without spaces
	private Key GetCorrectKey(string text)
	{
		// Linear scan of the Key names with a case-sensitive exact match after whitespace removal;
		// any text without a match yields Key.none.
		text = FormatStringKey(text);
		foreach (string keyName in Enum.GetNames(typeof(Key)))
		{
			if (text.Equals(keyName))
			{
				return (Key)Enum.Parse(typeof(Key), text);
			}
		}
		return Key.none;
	}

	// events
	private void OnItemClick(GameObject obj)
	{
		// A first tap on an item selects it; a tap on the already selected item confirms it.
		int index = itemButtons.IndexOf(obj);

		if (index != Selection) Select(index);
		else OnMainButtonClick(gameObject);
	}

	private void OnMainButtonClick(GameObject obj)
	{
		// call event
		handlers[Selection](obj);
	}

	// navigation
	public void Forward()
	{
		// Wraps forward: with three items, index 2 goes to 0.
		Select((Selection + 1) % itemButtons.Count);
	}

	public void Reverse()
	{
		// Wraps backward: index 0 goes to the last item, 2 with three items.
		if (Selection > 0) Select(Selection - 1);
		else Select(itemButtons.Count - 1);
	}

	// menu events
	private void OnResume(GameObject obj)
	{
		// Hides this menu, shows the in-game buttons again and unpauses; used by restart, cancel
		// and start.
		Disable();

		inGameButtons.Enable();
		inGameButtons.UnPauzeGame();
	}

	private void OnResumeAlt(GameObject obj)
	{
		// Hides the menu without going through InGameButtons; the background camera is switched
		// off unless the splash screen is enabled.
		Disable();

		if (!splashMenu.splashEnabled)
		{
			backgroundCamera.enabled = false;
		}
	}

	private void OnNextLevel(GameObject obj)
	{
		// When LoadNextLevel returns true the menu just closes; when false, the player is sent to
		// level select instead.
		backgroundCamera.enabled = true;
		if (SFXManager.Instance != null)
		{
			SFXManager.Instance.PlayOneTime("Confirm");
		}

		/* AS OF: 11-04-2014, the pause menu opens the NEXT LEVEL! */
		if (LevelManager.Instance.LoadNextLevel())
			OnResumeAlt(null);
		else OnLevels(null);
	}

	private void OnRestart(GameObject obj)
	{
		if (SFXManager.Instance != null)
		{
			SFXManager.Instance.PlayOneTime("Pause");
		}

		// Reloads the current level, then resumes through OnResume.
		LevelManager.Instance.LoadLevel(
			LevelManager.Instance.CurrentLevel
		);
		OnResume(null);
	}

	private void OnLevels(GameObject obj)
	{
		if (SFXManager.Instance != null)
		{
			SFXManager.Instance.PlayOneTime("Cancel");
		}
	
		Disable();
		// Both this menu and the in-game buttons are hidden; level select opens on the current
		// collection at the current level's index in it.
		inGameButtons.Disable();
		LevelInfo info = LevelManager.Instance.CurrentLevel;
		levelSelectMenu.Enable(info.levelCollection, info.levelCollection.IndexOf(info));
	}

	// alternative controls

	void OnSwipeLeft()
	{
		// Swipes and arrow input map onto Forward and Reverse; confirm, cancel and start map onto
		// the click and resume paths.
		Forward();
	}

	void OnSwipeRight()
	{
		Reverse();
	}

	void OnRight()
	{
		Forward();
	}

	void OnLeft()
	{
		Reverse();
	}

	void OnConfirm()
	{
		OnMainButtonClick(gameObject);
	}

	void OnCancel()
	{
		// Cancel and Start both resume the game.
		OnResume(gameObject);
	}

	void OnStart()
	{
		OnResume(gameObject);
	}

	private void Play()
	{
		// Starts the preferred track only when both the manager and the clip exist.
		MusicManager manager = MusicManager.Instance;
		if (manager != null && preferredMusicTrack != null)
		{
			manager.Play(preferredMusicTrack);
		}
	}

}
