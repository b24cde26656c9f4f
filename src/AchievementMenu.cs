using UnityEngine;
using System.Collections;
using SmartLocalization;

/**
	This class manages the achievementsmenu
	- spawns the achievements and their progress
	- controls what happens when the user clicks a specific button
*/
public class AchievementMenu : MonoBehaviour
{
	public const float scrollSpeed = 0.5f;
	
	public MainMenu mainMenu;
	
	public UIButton backButton;
	
	// label that holds the names and description of the achievements
	public UILabel achievementInfoLabel;
	
	// holds the achievement progress (if they are complete or not)
	public UILabel achievementCompleteLabel;

	public UILabel achievementHeader;

	public UIDraggablePanel dragPanelLeft;
	public UIDraggablePanel dragPanelCenter;
	
	public UIPanel panel;
	
	string GotAchievementTrue = "[22ff22]Completed[-]\n\n\n";
	string GotAchievementFalse = "[22ff22]Locked[-]\n\n\n";
	
	public UILabel HeaderLeft;
	public UILabel HeaderMiddle;
	
	public ResetMenu resetMenu;
	
	IEnumerator FetchAchievements() {
		yield return new WaitForSeconds(.1f);
		achievementCompleteLabel.text = string.Empty;
		AchievementManager.GetInstance().CheckAllAchievements();
		foreach(Achievement achievement in PlayerStats.Instance.achievements) {					
			CreateAchProgress(achievement);
			yield return null;
		}
		
		panel.gameObject.SetActive(false);
		panel.gameObject.SetActive(true);
	}
	
	// Called when the object is created
	void Awake() {
		CreateAchLabels();
	}
	
	// Called when the object is enabled, get the achievements from the language file with all other strings
	void OnEnable() {
		SetLocalizedStrings();

		panel.clipRange = new Vector4(179, 900, 4000, 1120);
		panel.transform.localPosition = new Vector3(-235.6f, -2000.0f, 0);
		
		StartCoroutine(FetchAchievements());
	}
	
	// Subscribe to the UIeventlistener Onpress / onclick
	void Start()
	{	
		UIEventListener.Get(backButton.gameObject).onPress = OnBack;
	}
	
	/**
	 	onPress function, takes in an EventListener
	 	When that button is pressed on the menu, activate the main menu and deactivate this menu
	 	Lastly stop all running coroutines in the script
	*/
	void OnBack(GameObject obj, bool unused)
	{
		if(SFXManager.Instance != null) {
			SFXManager.Instance.PlayOneTime("Cancel");
		}
		NGUITools.SetActive(mainMenu.gameObject, true);
		NGUITools.SetActive(this.gameObject, false);
		StopAllCoroutines();
	}

	/*
	 * Listens to inputs
	 */
	void Update() {
		if(ControllerInputMapper.GetYButton() || Input.GetKey(KeyCode.A)) {
			if(SFXManager.Instance != null) {
				SFXManager.Instance.PlayOneTime("Confirm");
			}
			NGUITools.SetActive(resetMenu.gameObject, true);
			NGUITools.SetActive(this.gameObject,false);
			StopAllCoroutines();
		}
	}
	
	void OnCancel()
	{
		OnBack(null,true);
	}
	
	/*
	 * Can be used to scroll forward in the achievement list
	 */
	void OnNext() {
		dragPanelLeft.Scroll(-scrollSpeed);
	}
	
	/*
	 * Can be used to scroll backward in the achievement list
	 */
	void OnPrevious() {
		dragPanelLeft.Scroll(scrollSpeed);
	}
	
	/*
	 * Takes the achievements variables from player: name and description
	 * And adds it to a empty string achievementsString in a human readable format
	 * Afterwards the string is set as text to the achievementInfoLabel
	 */
	void CreateAchLabels() {
		
		string achievementsString = string.Empty;
		foreach(Achievement ach in PlayerStats.Instance.achievements) {
			achievementsString += "[ffff00]" + ach.Name + "[-]\n" + ach.Description + "\n\n";
		}
		achievementInfoLabel.text = string.Empty;
		achievementCompleteLabel.text = string.Empty;
		
		achievementInfoLabel.text += achievementsString;
	}
	
	
	void CreateAchProgress(Achievement achievement) {
		int currentValue = achievement.Value;
		int targetValue = achievement.Target;
		if(achievement.completed) {
			achievementCompleteLabel.text += GotAchievementTrue;
		} else {
			achievementCompleteLabel.text += GotAchievementFalse;
		}
	}
	
	//Sets all the strings in the achievements menu to the specific language
	private void SetLocalizedStrings() {
		 SmartLocalization.LanguageManager lm = SmartLocalization.LanguageManager.Instance;
		KeyParser keyParser = KeyParser.GetInstance();	
		
		GotAchievementTrue = "[22ff22]" + lm.GetTextValue(keyParser.GetKey(Key.AchCompleted)) + "[-]\n\n\n";
		GotAchievementFalse = "[22ff22]" + lm.GetTextValue(keyParser.GetKey(Key.AchLocked)) + "[-]\n\n\n";
		
		achievementHeader.text = "[ffffff]" + lm.GetTextValue(keyParser.GetKey(Key.Achievements)) + "[-]";
		
		HeaderLeft.text = "[22bbff]" + lm.GetTextValue(keyParser.GetKey(Key.Achievement)) + "[-]\n\n\n";
		HeaderMiddle.text = "[22bbff]" + lm.GetTextValue(keyParser.GetKey(Key.AchProgress)) + "[-]\n\n\n";
	}
}
