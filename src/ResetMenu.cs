/*
 * Runs a two-step confirmation screen that wipes saved progress. Enable shows the first image and
 * arms input after 0.1 s; in Update each accepted confirm advances stepCount, swapping to the
 * second image on the first, and input then stays locked for 0.5 s. On the second confirm, Done
 * deletes all PlayerPrefs, deletes the cloud file through SteamCloud when an instance exists, and
 * loads RestartScene. Cancel or the back button calls Disable, which reopens the achievement menu
 * and resets the count.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class ResetMenu : MonoBehaviour {
	public AchievementMenu achMenu;
	System.Action confirmAction;
	public Camera backgroundCamera;
	public bool splashEnabled;
    private bool enableKeys;
    
	public MainMenu mainMenu;
    public UIButton backButton;
	public Texture restartImage;
    public Texture restartImageConfirm;
  
	//Tracks if the "confirm" event has happened 2x. Player needs to confirm twice to reset the game.
	public int stepCount = 0;
	UITexture tex;
	bool confirmed;
  public bool input = false;
  private float enableInputAfter = 0.5f;
  public float time = 0f;
  
  
    void Awake(){
	   // OnBack ignores the pressed flag, so the first press event closes the screen.
	   UIEventListener.Get (backButton.gameObject).onPress = OnBack;
		}
    
    void OnBack(GameObject obj, bool unused){
    Disable(gameObject);
  }

    void OnConfirm(){
        confirmed = true;
    }
    
    /// <summary>
    /// Both OnConfirm overloads only set confirmed; Update treats it like a confirm key once input
    /// is unlocked.
    /// </summary>
    void OnConfirm(GameObject obj, bool unused){
     confirmed = true; 
    }
    
    public void OnEnable(){
	  Enable();
    }
    
    public void Enable(){
      splashEnabled = true;
      Invoke("EnableKeys", .1f);
      NGUITools.SetActive(gameObject, true);
       tex = GetComponentInChildren <UITexture>();
	   tex.mainTexture = restartImage;
	if(SFXManager.Instance != null){
     SFXManager.Instance.PlayOneTime("Confirm");
    }
  }
    
    public void Disable(GameObject obj){
      enableKeys = false;
      if(!mainMenu.enabled){
	  	backgroundCamera.enabled = false;
		}
       
	   splashEnabled = false;
	NGUITools.SetActive(achMenu.gameObject, true);
	NGUITools.SetActive(gameObject, false);
		
	if(SFXManager.Instance != null)
	{
		SFXManager.Instance.PlayOneTime("Confirm");
	}
	
	//Set to 0~: 0 ~ waiting for 1st confirm, 1 ~ waiting for 2nd confirm, 2 ~ process reset.
	stepCount = 0;
       
  }
  
  void ResetSave()
  {
	PlayerPrefs.DeleteAll();
  }
    
    
    void Done(GameObject obj){
		if(enableKeys)
		{
			// Update reaches this only after stepCount hits 2; any other call just closes the
			// screen without deleting anything.
			if(stepCount >= 2)
			{
				Debug.Log("Delete save");
				PlayerPrefs.DeleteAll();
				if(SteamCloud.GetInstance() != null)
					SteamCloud.GetInstance().deleteCloudFile();
				SceneManager.LoadScene("RestartScene");
			}

			Disable(gameObject);
		}
    }
	
	void Update(){
	  //Handle the time between 1st confirm and 2nd confirm
	  if (input == true)
	  {
		  time += Time.deltaTime;
    		// The timer runs before the confirm check, so a confirmed flag raised during the lock
    		// is dropped when it lifts rather than counted.
    		if (time >= enableInputAfter) {
      		time = 0;
      		input = false;
    		  
              confirmed = false;
      	}
	  }
      //Enable the Completion confirmation screen logic
      if (enableKeys)
        {
			if ((ControllerInputMapper.GetConfirmButtonDown() && !input) || (confirmKeyboard() && !input) || (confirmed && !input))
            {
				// Only one step per confirm: the first branch sets input, so the second branch
				// fails in the same frame. Example: confirm moves 0 to 1 and swaps the image; a
				// confirm 0.5 s or more later moves 1 to 2 and calls Done.
				if(stepCount == 0 && input == false)
				{
					stepCount++;
					tex.mainTexture = restartImageConfirm;
					input = true;
				}
				if(stepCount == 1 && input == false)
				{
					stepCount ++;
					input = true;
				}
				
				if(stepCount >= 2)
				{
					Done(null);
				}
                
            }
            
            else if ((ControllerInputMapper.GetCancelButton() && !input) || (cancelKeyboard() && !input))
            {
				Disable(gameObject);
            }
        }
	}// end of Update()
	
	bool GetEnter()
	{
		if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
            {
				return true;
			}
		
		return false;
	}// end of GetEnter
	
	bool GetEscape()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
            {
				return true;
			}
		
		return false;
	}// end of GetEscape
	
	bool confirmKeyboard()
	{
		// GetKey reports held keys, so a key still down when the 0.5 s lock ends counts as the
		// next confirm.
		if (  Input.GetKey(KeyCode.KeypadEnter) || Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.Space) )
        {
            return true;
        }
		
		return false;
		
	}//end of confirmKeyboard
	
	bool cancelKeyboard()
	{
		// Escape counts as cancel only while neither Enter key is held.
		if (  Input.GetKey(KeyCode.Escape) && !Input.GetKey(KeyCode.Return) && !Input.GetKey(KeyCode.KeypadEnter) )
        {
            return true;
        }
		
		return false;
	}// end of cancelKeyboard

	void EnableInput()
	{
    	input = false;
	}
    
    void EnableKeys(){
      enableKeys = true;      
    }
    
}//end of class
