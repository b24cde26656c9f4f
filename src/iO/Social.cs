/*
 * Static front end for social features that routes each call to one ISocial backend, picked when
 * the class is first used: Social_iOS on iPhone players and none elsewhere. Every action first
 * asks IsLocalPlayerAuthenticated and only logs when the answer is false. With no backend the
 * local player counts as authenticated, so calls log what they would do and then return. Game code
 * can therefore call it unchanged in the editor and on other platforms.
 */
using System;
using UnityEngine;

namespace iO{
    public static class Social{
        /// <summary>
        /// Evaluated once by the static initializer; a null value means no backend and switches
        /// every method to log-only behaviour.
        /// </summary>
        private static ISocial socialImpl = Application.platform == RuntimePlatform.IPhonePlayer ? new Social_iOS() : null;

        public static void Initialize()
        {
            if(socialImpl != null)
            {
                socialImpl.Initialize();
            }else{
                Log("No social implementation for this platform. Initialize does nothing!");
            }
        }

        public static void AuthenticateLocalPlayer()
        {
            if(socialImpl != null)
            {
                socialImpl.AuthenticateLocalPlayer();
            }else{
                Log("No social implementation for this platform. Player is always authenticated. Note that it might take more time on the actual device!");
            }
        }

        /// <summary>
        /// Without a backend this returns true and logs on every call, so each submit, show or
        /// reset call below also writes this line.
        /// </summary>
        public static bool IsLocalPlayerAuthenticated()
        {
            if(socialImpl != null)
            {
                return socialImpl.IsLocalPlayerAuthenticated();
            }

            Log("No social implementation for this platform. Local player is always authenticated for debugging puproses.");
            return true;
        }

        /// <summary>
        /// The authentication check runs before the null test, so with no backend the submission is
        /// logged as sent but is not forwarded anywhere.
        /// </summary>
        public static void SubmitLeaderboardScore(long score, string leaderboardId)
        {
            if(IsLocalPlayerAuthenticated())
            {
                Log("Submitting score: {0} to leaderboard: {1}", score, leaderboardId);
                if(socialImpl != null)
                {
                    socialImpl.SubmitLeaderboardScore(score, leaderboardId);
                }
            }else{
                Log("Could not submit score: {0} to leaderboard: {1} because the player is not authenticated!", score, leaderboardId);
            }
        }

        public static void ShowLeaderboard(string leaderboardId)
        {
            if(IsLocalPlayerAuthenticated())
            {
                Log("Showing leaderboard: {0}", leaderboardId);
                if(socialImpl != null)
                {
                    socialImpl.ShowLeaderboard(leaderboardId);
                }
            }else{
                Log("Could not show leaderboard: {0} because the player is not authenticated!", leaderboardId);
            }
        }

        public static void SubmitAchievementProgress(string achievementId, float achievementProgress)
        {
            if(IsLocalPlayerAuthenticated())
            {
                Log("Submitting achievement progress {0} for achievement id: {1}", achievementProgress, achievementId);
                if(socialImpl != null)
                {
                    socialImpl.SubmitAchievementProgress(achievementId, achievementProgress);
                }
            }else{
                Log("Could not submit achievement progress {0} for achievement id: {1} because the player is not authenticated!", achievementProgress, achievementId);
            }
        }

        public static void ResetAllAchievements()
        {
            if(IsLocalPlayerAuthenticated())
            {
                Log("Resetting all achievements");
                if(socialImpl != null)
                {
                    socialImpl.ResetAllAchievements();
                }
            }else{
                Log("Could not reset the achievements because the player is not authenticated!");
            }
        }

        public static void ShowAchievements()
        {
            if(IsLocalPlayerAuthenticated())
            {
                Log("Showing achievments");
                if(socialImpl != null)
                {
                    socialImpl.ShowAchievements();
                }
            }else{
                Log("Could not show achievments because the player is not authenticated!");
            }
        }

        /// <summary>
        /// msg is a composite format string, so any literal braces in it must be doubled even when
        /// args is empty.
        /// </summary>
        private static void Log(string msg, params System.Object[] args){
            Debug.Log(string.Format(msg, args));
        }
    }
}
