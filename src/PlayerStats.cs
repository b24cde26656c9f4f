/*
 * Holds the game's achievement list in a scene singleton and refreshes it from saved level
 * progress. Awake of the first instance builds one Achievement per AchievementKey value, which
 * also seeds their PlayerPrefs entries. UpdateAllAchievements then reads every level collection
 * from LevelManager, writes per-pack completion counts and medal totals, and reads the grow and
 * shrink counters from PlayerPrefs. Because each write goes through Achievement.Value, progress is
 * clamped to the target and never decreases. Lookups by key or numeric id search the array
 * linearly.
 */
using UnityEngine;

public class PlayerStats : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake or by the Instance setter; Instance and GetInstance differ in what
    /// they do when it is null.
    /// </summary>
    private static PlayerStats instance = null;
    public Achievement[] achievements;
    
    public static PlayerStats Instance
    {
        get
        {
            if (PlayerStats.instance != null)
            {
                return PlayerStats.instance;
            }

            // AddComponent runs Awake at once on the new active GameObject, which stores the
            // instance and builds the achievements, so later reads return this same object.
            return new GameObject().AddComponent<PlayerStats>();
        }

        // Overwrites the stored instance without the checks Awake makes.
        set
        {
            PlayerStats.instance = value;
        }
    }

    /// <summary>
    /// Returns null when no achievement has the key; UpdateAllAchievements dereferences the result
    /// directly, so every key it uses must have been created.
    /// </summary>
    public Achievement GetAchievement(AchievementKey key)
    {
        for (int i = 0; i < achievements.Length; i++)
        {
            if (achievements[i].Key == key)
            {
                return achievements[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Unlike GetAchievement, a miss here is logged before returning null.
    /// </summary>
    public Achievement GetAchievementById(uint id)
    {
        for (int i = 0; i < achievements.Length; i++)
        {
            if (achievements[i].Id == id)
            {
                return achievements[i];
            }
        }
        Debug.LogError("Couldnt find achievement with id: ." + id);
        return null;
    }

    /// <summary>
    /// Sets each achievement's value from the saved progress, counted as AchievementManager counts:
    /// completed levels per collection, medals outside the tutorials (silver or better for the silver
    /// medals, any medal for the bronze ones) and the grow and shrink counters the Player saves.
    /// </summary>
    public void UpdateAllAchievements()
    {
        // Medal counters span all collections except the one skipped below, and feed the totals
        // after the loop.
        int gold = 0, silver = 0, bronze = 0;
        LevelManager levelManager = LevelManager.Instance;
        for (int i = 0; i < levelManager.GetLevelCollectionCount(); i++)
        {
            LevelCollection collection = levelManager.GetLevelCollection(i);
            // Collections whose identifiers are not listed here set no completion achievement but
            // still count towards the medals.
            switch (collection.identifier)
            {
                case LevelCollection.Identifier.Tutorials:
                    // Values above the achievement's target (10 for trials, 25 for each pack) are
                    // stored as the target.
                    GetAchievement(AchievementKey.completeTrials).Value = collection.Progress;
                    break;
                case LevelCollection.Identifier.LevelPack1:
                    GetAchievement(AchievementKey.completeLevelsPack1).Value = collection.Progress;
                    break;
                case LevelCollection.Identifier.LevelPack2:
                    GetAchievement(AchievementKey.completeLevelsPack2).Value = collection.Progress;
                    break;
                case LevelCollection.Identifier.LevelPack3:
                    GetAchievement(AchievementKey.completeLevelsPack3).Value = collection.Progress;
                    break;
                case LevelCollection.Identifier.LevelPack4:
                    GetAchievement(AchievementKey.completeLevelsPack4).Value = collection.Progress;
                    break;
                case LevelCollection.Identifier.LevelPack5:
                    GetAchievement(AchievementKey.completeLevelsPack5).Value = collection.Progress;
                    break;
                case LevelCollection.Identifier.LevelPack6:
                    GetAchievement(AchievementKey.completeLevelsPack6).Value = collection.Progress;
                    break;
                case LevelCollection.Identifier.ImpeccaballPack:
                    GetAchievement(AchievementKey.completeLevelsDLC1).Value = collection.Progress;
                    break;
                case LevelCollection.Identifier.IncrediballPack:
                    GetAchievement(AchievementKey.completeLevelsDLC2).Value = collection.Progress;
                    break;
                case LevelCollection.Identifier.ImpossiballPack:
                    GetAchievement(AchievementKey.completeLevelsDLC3).Value = collection.Progress;
                    break;
            }
            // This check compares the collection's name, not its identifier, so it is the name
            // that keeps tutorial medals out of the totals.
            if (collection.name == "Tutorials")
            {
                continue;
            }
            // Each level counts once, in its own award tier, and awards other than gold, silver
            // and bronze are not counted; the cumulative sums after the loop turn these counts
            // into "at least this tier" counts.
            foreach (LevelInfo level in collection.levels)
            {
                if (level.Award == LevelInfo.AwardType.Gold)
                {
                    gold++;
                }
                else if (level.Award == LevelInfo.AwardType.Silver)
                {
                    silver++;
                }
                else if (level.Award == LevelInfo.AwardType.Bronze)
                {
                    bronze++;
                }
            }
        }

        // Example: 3 gold, 2 silver and 4 bronze give 3 for the gold achievements, 5 for the
        // silver one and 9 for the bronze and total ones. The setter clamps, so totalGoldMedals1
        // stores 1.
        GetAchievement(AchievementKey.totalGoldMedals1).Value = gold;
        GetAchievement(AchievementKey.totalGoldMedals10).Value = gold;
        GetAchievement(AchievementKey.totalGoldMedals150).Value = gold;
        GetAchievement(AchievementKey.totalSilverMedals150).Value = gold + silver;
        GetAchievement(AchievementKey.totalBronzeMedals150).Value = gold + silver + bronze;
        GetAchievement(AchievementKey.totalMedals25).Value = gold + silver + bronze;
        GetAchievement(AchievementKey.totalMedals50).Value = gold + silver + bronze;
        GetAchievement(AchievementKey.totalMedals100).Value = gold + silver + bronze;
        // A missing counter key reads as 0, which the setter ignores because it never lowers saved
        // progress.
        GetAchievement(AchievementKey.timesShrunk1000).Value = PlayerPrefs.GetInt("shrinkCounter");
        GetAchievement(AchievementKey.timesExpanded1000).Value = PlayerPrefs.GetInt("growCounter");
    }

    public void CreateAchievements()
    {
        // The array has one slot per enum value in enum order, so each index matches enums[i]; the
        // numeric ids assigned below are separate from those indexes.
        var enums = (AchievementKey[])System.Enum.GetValues(typeof(AchievementKey));
        achievements = new Achievement[enums.Length];
        for (int i = 0; i < achievements.Length; i++)
        {
            switch (enums[i])
            {
                // Arguments are key, target count, name, description and numeric id; the target is
                // the value at which completed becomes true.
                case AchievementKey.completeTrials: achievements[i] = new Achievement(enums[i], 10, "Freeloader", "Complete trial pack", 1);break;

                case AchievementKey.completeLevelsPack1: achievements[i] = new Achievement(enums[i], 25, "First Checkpoint", "Complete level pack 1", 2); break;

                case AchievementKey.completeLevelsPack2: achievements[i] = new Achievement(enums[i], 25, "A Safe Pair Of Hands", "Complete level pack 2", 3); break;

                case AchievementKey.completeLevelsPack3: achievements[i] = new Achievement(enums[i], 25, "Three Times A Charm", "Complete level pack 3", 4); break;

                case AchievementKey.completeLevelsPack4: achievements[i] = new Achievement(enums[i], 25, "Free-Four-All", "Complete level pack 4", 5); break;

                case AchievementKey.completeLevelsPack5: achievements[i] = new Achievement(enums[i], 25, "Five A Ball", "Complete level pack 5", 6); break;

                case AchievementKey.completeLevelsPack6: achievements[i] = new Achievement(enums[i], 25, "Six Pack", "Complete level pack 6", 7); break;

                case AchievementKey.completeLevelsDLC1: achievements[i] = new Achievement(enums[i], 25, "Impeccaball ride", "Complete level pack 7", 8); break;

                case AchievementKey.completeLevelsDLC2: achievements[i] = new Achievement(enums[i], 25, "Incrediball ride", "Complete level pack 8", 9); break;

                case AchievementKey.completeLevelsDLC3: achievements[i] = new Achievement(enums[i], 25, "Impossiball ride", "Complete level pack 9", 10); break;


                case AchievementKey.totalGoldMedals1: achievements[i] = new Achievement(enums[i], 1, "First Blood", "Collect 1 Gold medal", 11); break;

                case AchievementKey.totalGoldMedals10: achievements[i] = new Achievement(enums[i], 10, "Gold Grabber", "Collect 10 Gold medals", 12); break;


                case AchievementKey.totalMedals25: achievements[i] = new Achievement(enums[i], 25, "On A Roll", "Collect 25 medals", 13); break;

                case AchievementKey.totalMedals50: achievements[i] = new Achievement(enums[i], 50, "Ballseye", "Collect 50 medals", 14); break;

                case AchievementKey.totalMedals100: achievements[i] = new Achievement(enums[i], 100, "Mad Medal Collector", "Collect 100 medals", 15); break;

                case AchievementKey.totalBronzeMedals150: achievements[i] = new Achievement(enums[i], 150, "Bronze Stud", "Collect 150 bronze medals", 16); break;

                case AchievementKey.totalSilverMedals150: achievements[i] = new Achievement(enums[i], 150, "Silver Fox", "Collect 150 silver medals", 17); break;

                case AchievementKey.totalGoldMedals150: achievements[i] = new Achievement(enums[i], 150, "Gold Digger", "Collect 150 gold medals", 18); break;


                case AchievementKey.timesShrunk1000: achievements[i] = new Achievement(enums[i], 1000, "Little Big Adventure", "Shrink 1000 times", 19); break;

                case AchievementKey.timesExpanded1000: achievements[i] = new Achievement(enums[i], 1000, "Big Shot", "Expand 1000 times", 20); break;

                // A key without a case here logs an error and leaves its array slot null.
                default: Debug.LogError("Achievement not found! This shouldn't happen."); break;
            }
        }
    }

    void Awake()
    {
        // A second instance only logs; it neither replaces the singleton nor creates achievements.
        if (PlayerStats.instance == null)
        {
            PlayerStats.instance = this;
            this.CreateAchievements();
        }
        else
        {
            Debug.LogError("It looks like there are two PlayerStats in this scene. This should not happen!");
        }
    }

    /// <summary>
    /// Unlike Instance, this never creates an object and can return null after logging.
    /// </summary>
    public static PlayerStats GetInstance()
    {
        if (PlayerStats.instance == null)
        {
            Debug.LogError("No PlayerStats could be found! Creating instance");
        }

        return PlayerStats.instance;
    }
}
