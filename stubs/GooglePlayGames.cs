// Stand-in for the Google Play Games plug-in: sign-in always succeeds for the local player;
// achievement and leaderboard calls are logged with their values and answered with success
// once the player is signed in (failure before that, or for an empty id).
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public static void Activate()
        {
            Log("Activate");
            PlayGamesPlatform unused = Instance;
        }

        private bool authenticated;

        private PlayGamesPlatform()
        {
        }

        /// <summary>
        /// Sign-in here always succeeds and answers true at once, unlike the plug-in, which signs
        /// in with the Play Games service and can report false.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Log("Authenticate: local player signed in");
            if (callback != null)
            {
                callback(true);
            }
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Log("IncrementAchievement " + achievementID + " by " + steps);
            Answer(!string.IsNullOrEmpty(achievementID), callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Log("ReportScore " + score + " to " + board);
            Answer(!string.IsNullOrEmpty(board), callback);
        }

        /// <summary>
        /// Only logs, whereas the plug-in shows the Play Games achievements screen.
        /// </summary>
        public void ShowAchievementsUI()
        {
            Log("ShowAchievementsUI");
        }

        public void ShowLeaderboardUI()
        {
            Log("ShowLeaderboardUI");
        }

        private void Answer(bool validId, Action<bool> callback)
        {
            bool success = authenticated && validId;
            if (!authenticated)
            {
                Log("failed: not signed in");
            }
            else if (!validId)
            {
                Log("failed: no id given");
            }
            if (callback != null)
            {
                callback(success);
            }
        }

        private static void Log(string message)
        {
            UnityEngine.Debug.Log("PlayGames: " + message);
        }
    }
}
