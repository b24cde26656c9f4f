/*
 * Contract for a platform social backend covering authentication, leaderboard scores, achievement
 * progress and native display; iO.Social forwards its calls to one implementation.
 */
namespace iO
{
    public interface ISocial
    {
        void Initialize();

        void AuthenticateLocalPlayer();

        bool IsLocalPlayerAuthenticated();

        void SubmitLeaderboardScore(long score, string leaderboardId);

        void ShowLeaderboard(string leaderboardId);

        void SubmitAchievementProgress(string achievementId, float achievementProgress);

        void ResetAllAchievements();

        void ShowAchievements();
    }
}
