/*
 * Binds the ISocial contract to native functions linked into the iOS player and imported from
 * "__Internal". Instance methods pass straight through to their native counterparts. Native code
 * reports authentication and score submission through two delegates handed over in Initialize.
 * Because those delegates must point at static methods, a static instance field routes each
 * callback back to the initialized object.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace iO
{
    public class Social_iOS : iO.ISocial
    {
        /// <summary>
        /// Delegate types handed to SocialPlugin_Initialize as the native authentication and
        /// score-result callbacks.
        /// </summary>
        private delegate void LocalPlayerAuthenticatedCallback();
        private delegate void LeaderboardScoreSubmittedCallback(bool submittedCorrectly);
        
        [DllImport("__Internal")]
        private static extern void SocialPlugin_Initialize(LocalPlayerAuthenticatedCallback authenticationCallback, LeaderboardScoreSubmittedCallback leaderboardCallback);

        [DllImport("__Internal")]
        private static extern void SocialPlugin_AuthenticateLocalPlayer();

        [DllImport("__Internal")]
        private static extern bool SocialPlugin_IsLocalPlayerAuthenticated();

        [DllImport("__Internal")]
        private static extern void SocialPlugin_SubmitLeaderboardScore(long score, string leaderboardId);

        [DllImport("__Internal")]
        private static extern void SocialPlugin_ShowLeaderboard(string leaderboardId);

        [DllImport("__Internal")]
        private static extern void SocialPlugin_SubmitAchievementProgress(string achievementId, float achievementProgress);

        [DllImport("__Internal")]
        private static extern void SocialPlugin_ResetAllAchievements();

        [DllImport("__Internal")]
        private static extern void SocialPlugin_ShowAchievements();


        /// <summary>
        /// Set by Initialize and read by both static callbacks, so Initialize must run before
        /// native code invokes either of them.
        /// </summary>
        private static Social_iOS instance;

        public void Initialize()
        {
            Debug.Log("Initializing Social_iOS plugin!");

            instance = this;
            // Static method groups are passed because native code on iOS players can only call
            // back into static methods, each tagged with MonoPInvokeCallback.
            SocialPlugin_Initialize(OnLocalPlayerAuthenticatedCallback, OnLeaderboardScoreSubmittedCallback);
        }

        public void AuthenticateLocalPlayer()
        {
            SocialPlugin_AuthenticateLocalPlayer();
        }

        public bool IsLocalPlayerAuthenticated()
        {
            return SocialPlugin_IsLocalPlayerAuthenticated();
        }

        public void SubmitLeaderboardScore(long score, string leaderboardId)
        {
            SocialPlugin_SubmitLeaderboardScore(score, leaderboardId);
        }

        public void ShowLeaderboard(string leaderboardId)
        {
            SocialPlugin_ShowLeaderboard(leaderboardId);
        }

        public void SubmitAchievementProgress(string achievementId, float achievementProgress)
        {
            SocialPlugin_SubmitAchievementProgress(achievementId, achievementProgress);
        }

        public void ResetAllAchievements()
        {
            SocialPlugin_ResetAllAchievements();
        }

        public void ShowAchievements()
        {
            SocialPlugin_ShowAchievements();
        }

        public void OnLocalPlayerAuthenticated()
        {
            Debug.Log("[Social iOS] Local player authenticated!");
        }

        public void OnLeaderboardScoreSubmitted(bool submittedCorrectly)
        {
            Debug.Log("[Social iOS] leaderboard score " + (submittedCorrectly ? "submitted correctly!" : "failed to submit!"));
        }

        /// <summary>
        /// The attribute lets native code call this static method as a
        /// LocalPlayerAuthenticatedCallback, and it forwards the call to the instance set in
        /// Initialize.
        /// </summary>
        [MonoPInvokeCallback(typeof(LocalPlayerAuthenticatedCallback))]
        public static void OnLocalPlayerAuthenticatedCallback()
        {
            instance.OnLocalPlayerAuthenticated();
        }

        /// <summary>
        /// Forwards the native score-submission result to the initialized instance, which only logs
        /// whether it succeeded.
        /// </summary>
        [MonoPInvokeCallback(typeof(LeaderboardScoreSubmittedCallback))]
        public static void OnLeaderboardScoreSubmittedCallback(bool submittedCorrectly)
        {
            instance.OnLeaderboardScoreSubmitted(submittedCorrectly);
        }
    }
}
