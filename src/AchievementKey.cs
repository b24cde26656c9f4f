using UnityEngine;

/// <summary>
/// Enum of all achievements that can be earned in the game
/// </summary>
public enum AchievementKey
{
    /// <summary>
    /// Numbers are explicit and start at 1, so 0 matches no key, and default(AchievementKey) is 0.
    /// </summary>
    completeTrials = 1,

    completeLevelsPack1 = 2,
    completeLevelsPack2 = 3,
    completeLevelsPack3 = 4,
    completeLevelsPack4 = 5,
    completeLevelsPack5 = 6,
    completeLevelsPack6 = 7,

    completeLevelsDLC1 = 8,
    completeLevelsDLC2 = 9,
    completeLevelsDLC3 = 10,

    totalGoldMedals1 = 11,
    totalGoldMedals10 = 12,
    totalMedals25 = 13,
    totalMedals50 = 14,
    totalMedals100 = 15,
    totalBronzeMedals150 = 16,
    totalSilverMedals150 = 17,
    totalGoldMedals150 = 18,

    timesShrunk1000 = 19,
    timesExpanded1000 = 20,
}
