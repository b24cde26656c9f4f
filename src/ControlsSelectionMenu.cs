using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * Controls the control selection menu
 * Shows the different control schemes
 */
public class ControlsSelectionMenu : MonoBehaviour
{
	
	public UnityEngine.Camera backgroundCamera;
	public MainMenu mainMenu;
	
	public GameObject backButton;
	public GameObject itemButton;

	/// <summary>
	/// Held in a list to make instantiating a new control easier
	/// </summary>
	private List<GameObject> itemButtons;
	
	/// <summary>
	/// The names of the sprites to use for the buttons
	/// </summary>
	public string normalItemSprite = "optional_graphic";
	public string activeItemSprite = "active_graphic";
	
	/// <summary>
	/// The offset of the buttons from the current one.
	/// </summary>
	public float itemButtonOffset = 300f;
	
	/// <summary>
	/// index for control selected
	/// </summary>
	private int selection;
	
	/// <summary>
	/// Creates the items and sets the listeners
	/// </summary>
	void Start()
	{
		SpawnItemButtons();
		
		UIEventListener.Get(backButton.gameObject).onClick = OnBack;
		
		for(int i = 0; i < itemButtons.Count; ++i) {
			UIEventListener.Get(itemButtons[i].gameObject).onClick = OnItemButton;
			FocusButton(iO.InputManager.Instance.PreferredControlScheme);
		}
		selection = iO.InputManager.Instance.PreferredControlScheme;
	}

	void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnBack(base.gameObject);
		}
	}
	
	/**
	 * Loads the tutorial level and shows the helpoverlay
	 */
	public void OnEnable()
	{
		LevelManager lm = LevelManager.Instance;
		lm.LoadControlsLevel();
		lm.IsLevelPauzed = false;
		iO.InputManager.Instance.ShowHelpOverlay = true;
		iO.InputManager.Instance.gameObject.SetActive(true);
		backgroundCamera.enabled = false;
	}
	
	/**
	 * Hides the helpoverlay and unloads the level
	 */
	public void OnDisable()
	{
		iO.InputManager.Instance.gameObject.SetActive(false);
		iO.InputManager.Instance.ShowHelpOverlay = false;
		LevelManager.Instance.UnloadLevel();
		backgroundCamera.enabled = true;

	}

	// Create the option items for the number of currentControlSchemes
	private void SpawnItemButtons()
	{		
		int schemeCount = iO.InputManager.Instance.currentControlSchemes.Length;
		itemButtons = new List<GameObject>(schemeCount);
		
		for(int i = 0; i < schemeCount; ++i)
		{
			GameObject newItemButton = GameObject.Instantiate(itemButton.gameObject);
			newItemButton.transform.parent = itemButton.transform.parent;
			newItemButton.transform.localPosition = itemButton.transform.localPosition;
			newItemButton.transform.localScale = itemButton.transform.localScale;
			
			Vector3 position = newItemButton.transform.localPosition;
			position.x = i * itemButtonOffset - (schemeCount - 1) * itemButtonOffset * 0.5f;
			newItemButton.transform.localPosition = position;
			
			itemButtons.Insert(i, newItemButton);
		}
		
		GameObject.Destroy(itemButton.gameObject);
		
		// make sure the buttons are sized correctly
		FocusButton(iO.InputManager.Instance.PreferredControlScheme);
		NGUITools.SetActive(itemButton.gameObject, false);
	}
	
	/// <summary>
	/// Goes to the main menu
	/// </summary>
	public void OnBack(GameObject sender)
	{
		if(SFXManager.Instance != null) {
			SFXManager.Instance.PlayOneTime("Cancel");
		}
		LevelManager.Instance.UnloadLevel();
		NGUITools.SetActive(mainMenu.gameObject, true);
		NGUITools.SetActive(this.gameObject, false);
	}
	
	private int Selection
	{
		get { return selection; }
		set
		{
			selection = value;
			iO.InputManager.Instance.PreferredControlScheme = value;
			iO.InputManager.Instance.SetInputDevices();
			FocusButton(value);
		}
	}
	
	/// <summary>
	/// Makes the selected button viewable.
	/// </summary>
	public void OnItemButton(GameObject sender)
	{
		this.Selection = itemButtons.IndexOf(sender);
	}
	
	/// <summary>
	/// Scales the selected button up.
	/// </summary>
	private void FocusButton(int index)
	{			
		for(int i = 0; i < itemButtons.Count; ++i)
		{
			TweenScale.Begin(itemButtons[i], 0.2f, Vector3.one);
			itemButtons[i].GetComponentInChildren<UISprite>().spriteName = normalItemSprite;
		}
		
		TweenScale.Begin(itemButtons[index], 0.2f, Vector3.one * 2);
		itemButtons[index].GetComponentInChildren<UISprite>().spriteName = activeItemSprite;
	}
	
	/// <summary>
	/// Scrolls the menu to the next item.
	/// </summary>
	public void Forward()
	{
		Selection = (Selection + 1) % itemButtons.Count;
	}
	
	/// <summary>
	/// Scrolls the menu to the previous item.
	/// </summary>
	public void Reverse()
	{
		if(Selection > 0) {
			Selection = Selection - 1;
		} else {
			Selection = itemButtons.Count - 1;
		}
	}
}
