using UnityEngine;
using UnityEngine.SocialPlatforms;

// This is the googleplaymaster class.
// this class deals with all the things related to google plasy.
// initializion, achievements and leaderboards.

public class GooglePlayMaster : MonoBehaviour
{
	// this bool is to check if the user is authenticated or not
	// using this we can allow or deny unlocking achievements or adding screce to leaderboards.
	private static bool isAuthenticated = false;

	// this dictionary stores the leaderboard string ID's.
	// the we pass an int to retrieve the correct one.
	private static System.Collections.Generic.Dictionary<int, string> gp_leaderboardInfo;

	// Use this for initialization
	void Start ()
	{
		// for the game this initializes the Google Play Games
		if (Application.isEditor == false) {
			Initialize ();
		} else {
			Debug.Log ("Not initializing in editor.");
		}
	}

	void Initialize ()
	{
		// initializes google play games with debug logs.
		// authenticates userand makes isAuthenticated boolean true if successful.
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate ();
        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate (
            (bool success) => {
                if (success) {
                    // Call when login succeeds
                    initializeLeaderboardDictionary();
                    isAuthenticated = true;
                }
            }
        );
    }

	void initializeLeaderboardDictionary ()
	{
		// this just initializes the leaderboard ID dictionary.
		gp_leaderboardInfo = new System.Collections.Generic.Dictionary<int, string> ();

		gp_leaderboardInfo.Add (8, "LEADERBOARD_ID_8");
		gp_leaderboardInfo.Add (11, "LEADERBOARD_ID_11");
		gp_leaderboardInfo.Add (12, "LEADERBOARD_ID_12");
		gp_leaderboardInfo.Add (15, "LEADERBOARD_ID_15");
		gp_leaderboardInfo.Add (16, "LEADERBOARD_ID_16");
		gp_leaderboardInfo.Add (18, "LEADERBOARD_ID_18");
		gp_leaderboardInfo.Add (20, "LEADERBOARD_ID_20");
		gp_leaderboardInfo.Add (22, "LEADERBOARD_ID_22");
		gp_leaderboardInfo.Add (24, "LEADERBOARD_ID_24");
		gp_leaderboardInfo.Add (25, "LEADERBOARD_ID_25");
		gp_leaderboardInfo.Add (30, "LEADERBOARD_ID_30");
		gp_leaderboardInfo.Add (32, "LEADERBOARD_ID_32");
		gp_leaderboardInfo.Add (35, "LEADERBOARD_ID_35");
		gp_leaderboardInfo.Add (37, "LEADERBOARD_ID_37");
		gp_leaderboardInfo.Add (39, "LEADERBOARD_ID_39");
		gp_leaderboardInfo.Add (42, "LEADERBOARD_ID_42");
		gp_leaderboardInfo.Add (43, "LEADERBOARD_ID_43");
		gp_leaderboardInfo.Add (44, "LEADERBOARD_ID_44");
		gp_leaderboardInfo.Add (46, "LEADERBOARD_ID_46");
		gp_leaderboardInfo.Add (47, "LEADERBOARD_ID_47");
		gp_leaderboardInfo.Add (54, "LEADERBOARD_ID_54");
		gp_leaderboardInfo.Add (56, "LEADERBOARD_ID_56");
		gp_leaderboardInfo.Add (59, "LEADERBOARD_ID_59");
		gp_leaderboardInfo.Add (60, "LEADERBOARD_ID_60");
		gp_leaderboardInfo.Add (62, "LEADERBOARD_ID_62");
		gp_leaderboardInfo.Add (63, "LEADERBOARD_ID_63");
		gp_leaderboardInfo.Add (72, "LEADERBOARD_ID_72");
		gp_leaderboardInfo.Add (73, "LEADERBOARD_ID_73");
		gp_leaderboardInfo.Add (74, "LEADERBOARD_ID_74");
		gp_leaderboardInfo.Add (75, "LEADERBOARD_ID_75");
		gp_leaderboardInfo.Add (78, "LEADERBOARD_ID_78");
		gp_leaderboardInfo.Add (79, "LEADERBOARD_ID_79");
		gp_leaderboardInfo.Add (83, "LEADERBOARD_ID_83");
		gp_leaderboardInfo.Add (85, "LEADERBOARD_ID_85");
		gp_leaderboardInfo.Add (86, "LEADERBOARD_ID_86");
		gp_leaderboardInfo.Add (87, "LEADERBOARD_ID_87");
		gp_leaderboardInfo.Add (88, "LEADERBOARD_ID_88");
		gp_leaderboardInfo.Add (91, "LEADERBOARD_ID_91");
		gp_leaderboardInfo.Add (94, "LEADERBOARD_ID_94");
		gp_leaderboardInfo.Add (100, "LEADERBOARD_ID_100");
		gp_leaderboardInfo.Add (102, "LEADERBOARD_ID_102");
		gp_leaderboardInfo.Add (105, "LEADERBOARD_ID_105");
		gp_leaderboardInfo.Add (106, "LEADERBOARD_ID_106");
		gp_leaderboardInfo.Add (109, "LEADERBOARD_ID_109");
		gp_leaderboardInfo.Add (111, "LEADERBOARD_ID_111");
		gp_leaderboardInfo.Add (116, "LEADERBOARD_ID_116");
		gp_leaderboardInfo.Add (117, "LEADERBOARD_ID_117");
		gp_leaderboardInfo.Add (118, "LEADERBOARD_ID_118");
		gp_leaderboardInfo.Add (122, "LEADERBOARD_ID_122");
		gp_leaderboardInfo.Add (125, "LEADERBOARD_ID_125");
		gp_leaderboardInfo.Add (126, "LEADERBOARD_ID_126");
		gp_leaderboardInfo.Add (128, "LEADERBOARD_ID_128");
		gp_leaderboardInfo.Add (129, "LEADERBOARD_ID_129");
		gp_leaderboardInfo.Add (132, "LEADERBOARD_ID_132");
		gp_leaderboardInfo.Add (133, "LEADERBOARD_ID_133");
		gp_leaderboardInfo.Add (137, "LEADERBOARD_ID_137");
		gp_leaderboardInfo.Add (140, "LEADERBOARD_ID_140");
		gp_leaderboardInfo.Add (141, "LEADERBOARD_ID_141");
		gp_leaderboardInfo.Add (145, "LEADERBOARD_ID_145");
		gp_leaderboardInfo.Add (150, "LEADERBOARD_ID_150");
	}

	// this is just a simple function that checks weither or not the player
	// is logged in, after if confirms it unlocks the achievement.
	public static void UnlockAchievement (string achievementId)
	{
		if (isAuthenticated) {
			Social.ReportProgress (achievementId, 100.0f, (bool success) => {
			});
		}
	}

	public static void IncrementAchievementOnce (string achievementId)
	{
		if (isAuthenticated) {
			GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement (achievementId, 1, (bool success) => {
			});
		}
	}

	public static void IncrementAchievementByAmount (string achievementId, int amount)
	{
		if (isAuthenticated) {
			GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement (achievementId, amount, (bool success) => {
			});
		}
	}

	public static void PostTimeToLeaderboard (int leaderboardNumber, long time)
	{
		// this function updates thes leaderboard on google play games.
		// uses the leaderboardnumber to get the correct leaderboard id from the dictionary
		// adds the time to the db only if the player is logged in.

		if (isAuthenticated) {

			if (gp_leaderboardInfo == null) {
				return;
			}

			if (gp_leaderboardInfo.Count == 0) {
				return;
			}

			string id = string.Empty;
			// Get requested leaderboard ID
			gp_leaderboardInfo.TryGetValue (leaderboardNumber, out id);
			// Submit score to leaderboard
			GooglePlayGames.PlayGamesPlatform.Instance.ReportScore (time, id, (bool success) => {
			});
		}
	}
}
