/*
 * Test driver for iO.Social. It initializes and authenticates at start, then polls each frame
 * until the player is authenticated. Once that happens, it waits two seconds and then submits a
 * sample achievement progress and leaderboard score.
 */
using UnityEngine;
using System.Collections;

public class iO_SocialTest : MonoBehaviour {

    /// <summary>
    /// Keeps Update from starting the coroutine again after the first authenticated frame.
    /// </summary>
    bool doneOnce = false;

	void Start () {
        Debug.Log("Start >> Social Init + Auth");
        iO.Social.Initialize();
        iO.Social.AuthenticateLocalPlayer();
        Debug.Log("Done >> Social Init + Auth");
    }
	
	void Update () {
        if(!doneOnce){
            if(iO.Social.IsLocalPlayerAuthenticated()){
                StartCoroutine(SubmitAchievementRoutine());
                doneOnce = true;
            }
        }
    }
    
    IEnumerator SubmitAchievementRoutine(){
        yield return new WaitForSeconds(2f);
        iO.Social.SubmitAchievementProgress("iO.achCompleteTrial", 100f);
        Debug.Log("Submitted achievement!");
        iO.Social.SubmitLeaderboardScore(10000, "iO.level8");
    }

}
