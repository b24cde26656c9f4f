/*
 * Turns level and medal progress into achievement unlocks on two backends. Each award goes to
 * iO.Social under a readable id and to GooglePlayMaster under a separate id. The first instance to
 * wake becomes a static singleton. Start subscribes to the LevelManager's start and completion
 * callbacks, and OnDestroy removes them. Each level completion rescans every collection for
 * finished packs, medal totals and levels played, and resubmits every threshold already reached
 * rather than tracking what was sent. Grow and shrink counts arrive through OnPlayerGrow and
 * OnPlayerShrink and only fire on exact target values.
 */
using UnityEngine;
using System.Collections.Generic;
using iO;

/// <summary>
/// This script is used to communicate with the achievements provider.
/// </summary>
public class AchievementManager : MonoBehaviour {

    public Material goldRingInner;
    public Material goldRingMiddle;
    public Material goldRingOuter;
    public Material goldSpinner;
    public Material goldTrail;

    public LevelManager levelManager;

    /// <summary>
    /// Maps a level collection to the iO.Social achievement id submitted once that collection is
    /// completed; filled in Start.
    /// </summary>
    Dictionary<LevelCollection.Identifier, string> levelPackLeaderboardId;
    /// <summary>
    /// Holds the same keys as levelPackLeaderboardId but maps them to GooglePlayMaster ids, and
    /// CheckLevelCollection relies on both maps sharing one key set.
    /// </summary>
    Dictionary<LevelCollection.Identifier, string> levelPackGooglePlayLeaderboardId;
    LevelInfo lastCompletedLevel;

    /// <summary>
    /// Set to true by CheckMedalsUnlocked once 225 or more gold medals are counted; this class
    /// never sets it back to false, and being static it outlives this component.
    /// </summary>
    public static bool completedGame = false;
    
    private static AchievementManager instance = null;

    /// <summary>
    /// Returns the registered instance, logging an error but still returning null when no
    /// AchievementManager has run Awake yet.
    /// </summary>
    public static AchievementManager GetInstance(){
        if (instance == null) {
            Debug.LogError("Could not get AchievementManager instance because it does not exists! Are you sure there is an AchievementManager in the scene?");
        }
        
        return instance;
    }
    
    /// <summary>
    /// The first instance to wake claims the singleton slot; any later one only logs an error and
    /// leaves the first one registered.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
        }else{
            Debug.LogError("It looks like there are two AchievementManagers in this scene. This should not happen!");
        }
    }

    public void UpdateAchievementsFromRemote(){
    }

    /// <summary>
    /// Called after every level completion: PlayerStats refreshes its own achievements, then the
    /// unlock below is sent as soon as content pack index 1 is no longer locked, so content must
    /// hold at least two packs.
    /// </summary>
    public void CheckAllAchievements(){
        PlayerStats.Instance.UpdateAllAchievements();

        if(!levelManager.content[1].IsLocked){
            GooglePlayMaster.UnlockAchievement ("YOUR_GPGS_ACHIEVEMENT_AQ");
        }
    }

	// Use this for initialization
	void Start () {
        // Subscribing here and removing the same handlers in OnDestroy keeps the LevelManager's
        // callback lists from holding this component after it is destroyed.
        levelManager.onLevelStartCallback += OnLevelStarted;
        levelManager.onLevelCompletedCallback += OnLevelCompleted;
        
        // Submits levels-played and medal achievements already reached according to the current
        // level data, without waiting for a level completion.
        CheckLevelsPlayed();
        CheckMedalsUnlocked();
        // Add the corresponding leaderboards for each level-set.
        
        levelPackLeaderboardId = new Dictionary<LevelCollection.Identifier, string>();
        levelPackGooglePlayLeaderboardId = new Dictionary<LevelCollection.Identifier, string>();
        
        // Every identifier added here must also be added to the GooglePlayMaster map below,
        // because CheckLevelCollection tests only this map with ContainsKey before indexing both.
        levelPackLeaderboardId[LevelCollection.Identifier.Tutorials] = "iO.achCompleteTrial";
        levelPackLeaderboardId[LevelCollection.Identifier.LevelPack1] = "iO.achLevelSet1";
        levelPackLeaderboardId[LevelCollection.Identifier.LevelPack2] = "iO.achLevelSet2";
        levelPackLeaderboardId[LevelCollection.Identifier.LevelPack3] = "iO.achLevelSet3";
        levelPackLeaderboardId[LevelCollection.Identifier.LevelPack4] = "iO.achLevelSet4";
        levelPackLeaderboardId[LevelCollection.Identifier.LevelPack5] = "iO.achLevelSet5";
        levelPackLeaderboardId[LevelCollection.Identifier.LevelPack6] = "iO.achLevelSet6";
        
        levelPackLeaderboardId[LevelCollection.Identifier.ImpeccaballPack] = "iO.achImpeccaballSet";
        levelPackLeaderboardId[LevelCollection.Identifier.IncrediballPack] = "iO.achIncrediballSet";
        levelPackLeaderboardId[LevelCollection.Identifier.ImpossiballPack] = "iO.achImpossiballSet";

        levelPackGooglePlayLeaderboardId[LevelCollection.Identifier.Tutorials] = "YOUR_GPGS_ACHIEVEMENT_AA";
        levelPackGooglePlayLeaderboardId[LevelCollection.Identifier.LevelPack1] = "YOUR_GPGS_ACHIEVEMENT_DQ";
        levelPackGooglePlayLeaderboardId[LevelCollection.Identifier.LevelPack2] = "YOUR_GPGS_ACHIEVEMENT_Dg";
        levelPackGooglePlayLeaderboardId[LevelCollection.Identifier.LevelPack3] = "YOUR_GPGS_ACHIEVEMENT_Dw";
        levelPackGooglePlayLeaderboardId[LevelCollection.Identifier.LevelPack4] = "YOUR_GPGS_ACHIEVEMENT_EA";
        levelPackGooglePlayLeaderboardId[LevelCollection.Identifier.LevelPack5] = "YOUR_GPGS_ACHIEVEMENT_EQ";
        levelPackGooglePlayLeaderboardId[LevelCollection.Identifier.LevelPack6] = "YOUR_GPGS_ACHIEVEMENT_Eg";
        
        levelPackGooglePlayLeaderboardId[LevelCollection.Identifier.ImpeccaballPack] = "YOUR_GPGS_ACHIEVEMENT_YQ";
        levelPackGooglePlayLeaderboardId[LevelCollection.Identifier.IncrediballPack] = "YOUR_GPGS_ACHIEVEMENT_Yg";
        levelPackGooglePlayLeaderboardId[LevelCollection.Identifier.ImpossiballPack] = "YOUR_GPGS_ACHIEVEMENT_Yw";
	}

    /// <summary>
    /// Clearing the static slot makes GetInstance report a missing manager instead of handing out a
    /// destroyed object; the handlers added in Start are removed here.
    /// </summary>
    void OnDestroy(){
        instance = null;
        levelManager.onLevelStartCallback -= OnLevelStarted;
        levelManager.onLevelCompletedCallback -= OnLevelCompleted;
    }

    void OnLevelStarted(LevelInfo justStartedLevel){
    }

    /// <summary>
    /// Every check reads the LevelManager's state afresh, so all thresholds already reached are
    /// submitted again on each completion, not only the ones crossed by this level.
    /// </summary>
    void OnLevelCompleted(LevelInfo justCompletedLevel){
        CheckForLevelPackCompletion();
        CheckMedalsUnlocked();
        CheckLevelsPlayed();

        lastCompletedLevel = justCompletedLevel;

        CheckAllAchievements();
    }

    /// <summary>
    /// Visits every collection of every content pack; CheckLevelCollection decides per collection
    /// whether anything is submitted.
    /// </summary>
    void CheckForLevelPackCompletion(){
        foreach(ContentPack contentPack in levelManager.content){
            foreach (LevelCollection levelCollection in contentPack.levelcollections){
                CheckLevelCollection(levelCollection);
            }
        }
    }

    /// <summary>
    /// Only completed collections are considered; a completed collection with no entry in the id
    /// maps is logged as an error instead of raising a KeyNotFoundException.
    /// </summary>
    void CheckLevelCollection(LevelCollection levelCollection){
        if(levelCollection.Completed){
            if(levelPackLeaderboardId.ContainsKey(levelCollection.identifier)){
                iO.Social.SubmitAchievementProgress(levelPackLeaderboardId[levelCollection.identifier], 1f);
                GooglePlayMaster.UnlockAchievement(levelPackGooglePlayLeaderboardId[levelCollection.identifier]);
            }else{
                Debug.LogError("[Error] No leaderboard availible for the current level set!");
            }
        }
    }

    /// <summary>
    /// Tests the total against each threshold in turn; for example 60 levels played submits the 10,
    /// 25 and 50 achievements and skips 75 and above.
    /// </summary>
    void CheckLevelsPlayed(){
        int levelsPlayed = GetTotalNumberOfLevelsPlayed();
        foreach(int numberOfLevels in new int[] {10, 25, 50, 75, 100, 125, 150}){
            HandleLevelsPlayedAchievement(levelsPlayed, numberOfLevels);
        }
    }

    /// <summary>
    /// Builds the iO.Social id from the threshold, so 25 becomes "iO.achPlay25Levels", and picks
    /// the matching GooglePlayMaster id in the switch; a threshold outside the seven listed still
    /// gets a formatted iO.Social submission but no GooglePlayMaster unlock.
    /// </summary>
    void HandleLevelsPlayedAchievement(int levelsPlayed, int numberOfLevelsForUnlock){
        if(levelsPlayed >= numberOfLevelsForUnlock){
            iO.Social.SubmitAchievementProgress(string.Format("iO.achPlay{0}Levels", numberOfLevelsForUnlock), 1f);

            switch(numberOfLevelsForUnlock){
                case 10:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Ag");
                }break;
                case 25:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Aw");
                }break;
                case 50:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_BA");
                }break;
                case 75:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_BQ");
                }break;
                case 100:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Bg");
                }break;
                case 125:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Bw");
                }break;
                case 150:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_CA");
                }break;
                default:
                break;
            }
        }
    }

    /// <summary>
    /// Counts gold, silver and bronze medals over every level collection, then tests cumulative
    /// thresholds: silver-or-better adds gold to silver and bronze-or-better adds all three, so one
    /// gold medal also counts toward the silver and bronze goals.
    /// </summary>
    void CheckMedalsUnlocked(){
        int goldMedals = 0;
        int silverMedals = 0;
        int bronzeMedals = 0;

        // One slot per special pack, filled in the order the Impeccaball, Incrediball and
        // Impossiball packs appear in the LevelManager's collection list; the checks at the end
        // read slots 0, 1 and 2 as those three packs in that order.
        int[] numbersOfAnyMedals = new int[3];
        int specialPackCount = 0;

        // Starts at collection 0, unlike GetTotalNumberOfLevelsPlayed; tutorial levels are kept
        // out by the collection-name test inside the medal counters instead.
        for(int i=0;i<levelManager.GetLevelCollectionCount();i++){
            LevelCollection levelCollection = levelManager.GetLevelCollection(i);

            goldMedals += GetNumberOfMedals(LevelInfo.AwardType.Gold, levelCollection);
            silverMedals += GetNumberOfMedals(LevelInfo.AwardType.Silver, levelCollection);
            bronzeMedals += GetNumberOfMedals(LevelInfo.AwardType.Bronze, levelCollection);

            if(levelCollection.identifier == LevelCollection.Identifier.ImpeccaballPack || levelCollection.identifier == LevelCollection.Identifier.IncrediballPack || levelCollection.identifier == LevelCollection.Identifier.ImpossiballPack){
                numbersOfAnyMedals[specialPackCount] = GetNumberOfAnyMedals(levelCollection);
                specialPackCount += 1;
            }
            
        }

        int totalMedals = bronzeMedals + silverMedals + goldMedals;
        int bronzeOrBetterMedals = bronzeMedals + silverMedals + goldMedals;
        int silverOrBetterMedals = silverMedals + goldMedals;

        // Reaching 225 golds only sets the static completedGame flag; no achievement is submitted
        // for it here.
        if(goldMedals >= 225){
            completedGame = true;
        }

        // Example: 80 medals in total submits the 75, 50 and 25 medal achievements and skips 125
        // and 100.
        CheckTotalMedalsAchievement(totalMedals, 125);
        CheckTotalMedalsAchievement(totalMedals, 100);
        CheckTotalMedalsAchievement(totalMedals, 75);
        CheckTotalMedalsAchievement(totalMedals, 50);
        CheckTotalMedalsAchievement(totalMedals, 25);

        if(goldMedals >= 150){
            iO.Social.SubmitAchievementProgress("iO.ach150GoldMedals", 1f);
            GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Gg");
        }

        if(silverOrBetterMedals >= 150){
            iO.Social.SubmitAchievementProgress("iO.ach150SilverMedals", 1f);
            GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_GQ");
        }

        if(bronzeOrBetterMedals >= 150){
            iO.Social.SubmitAchievementProgress("iO.ach150BronzeMedals", 1f);
            GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_GA");
        }
           
        if(goldMedals >= 10){
            iO.Social.SubmitAchievementProgress("iO.ach10Gold", 1f);
            GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_DA");
        }
            
        if(silverOrBetterMedals >= 10){
            iO.Social.SubmitAchievementProgress("iO.ach10Silver", 1f);
            GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Cw");
        }

        if(bronzeOrBetterMedals >= 10){
            iO.Social.SubmitAchievementProgress("iO.ach10BronzeMedals", 1f);
            GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Cg");
        }
            
        if(goldMedals >= 1){
            iO.Social.SubmitAchievementProgress("iO.achGetGold", 1f);
            GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_CQ");
        }
            
        // Each special pack's achievement needs 25 levels holding any medal in that pack, as
        // counted by GetNumberOfAnyMedals.
        if(numbersOfAnyMedals[0] >= 25){
            iO.Social.SubmitAchievementProgress("iO.achImpeccaballSet", 1f);
            GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_ZA");
            
        }

        if(numbersOfAnyMedals[1] >= 25){
            iO.Social.SubmitAchievementProgress("iO.achIncrediballSet", 1f);
            GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_ZQ");
        }

        if(numbersOfAnyMedals[2] >= 25){
            iO.Social.SubmitAchievementProgress("iO.achImpossiballSet", 1f);
            GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Zg");
        }
    }

    /// <summary>
    /// Sums LevelsPlayed over collections 1 to count minus one; inside the editor the total is also
    /// logged.
    /// </summary>
    int GetTotalNumberOfLevelsPlayed(){
        int numberOfLevelsPlayed = 0;

        // Start from 1 because we don't count the tutorials.
        for(int i=1;i<levelManager.GetLevelCollectionCount();i++){
            LevelCollection levelCollection = levelManager.GetLevelCollection(i);
            numberOfLevelsPlayed += levelCollection.LevelsPlayed;
        }
        
        if(Application.isEditor){
            Debug.Log(string.Format("Number of levels played: {0}", numberOfLevelsPlayed));
        }
        return numberOfLevelsPlayed;
    }
    
    /// <summary>
    /// Counts levels in one collection that hold any of the three medal types; levels whose owning
    /// collection's GameObject is named "Tutorials" are never counted.
    /// </summary>
    int GetNumberOfAnyMedals(LevelCollection levelCollection){
        int anyMedals = 0;

        foreach(LevelInfo levelInfo in levelCollection.levels){
            if(levelInfo.Award == LevelInfo.AwardType.Bronze || levelInfo.Award == LevelInfo.AwardType.Silver || levelInfo.Award == LevelInfo.AwardType.Gold){
                if(levelInfo.levelCollection.gameObject.name != "Tutorials"){
                    anyMedals += 1;
                }
            }
        }
        return anyMedals;
    }

    /// <summary>
    /// Counts levels whose award equals awardType exactly, so a gold level adds nothing when silver
    /// is asked for; CheckMedalsUnlocked builds the cumulative totals from these exact counts.
    /// </summary>
    int GetNumberOfMedals(LevelInfo.AwardType awardType, LevelCollection levelCollection){
        int medals = 0;

        foreach(LevelInfo levelInfo in levelCollection.levels){
            if(levelInfo.Award == awardType){
                if(levelInfo.levelCollection.gameObject.name != "Tutorials"){
                    medals += 1;
                }
            }
        }



        return medals;
    }

    /// <summary>
    /// Same pattern as HandleLevelsPlayedAchievement: a formatted iO.Social id such as
    /// "iO.ach50Medals" plus a GooglePlayMaster id picked in the switch, submitted on every call
    /// once the total reaches the target.
    /// </summary>
    void CheckTotalMedalsAchievement(int totalMedals, int targetMedals){
        if(totalMedals >= targetMedals){
            iO.Social.SubmitAchievementProgress(string.Format("iO.ach{0}Medals", targetMedals), 1f);
            switch(targetMedals){
                case 25:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Ew");
                }break;
                case 50:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_FA");
                }break;
                case 75:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_FQ");
                }break;
                case 100:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Fg");
                }break;
                case 125:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Fw");
                }break;
                default:
                break;
            }
        }
    }

    // achievement expandshrink
    public void OnPlayerGrow(int newGrowCount){
        // Because CheckExpands matches exactly, at most one of the three targets can fire for any
        // given count.
        CheckExpands(newGrowCount, 10000);
        CheckExpands(newGrowCount, 1000);
        CheckExpands(newGrowCount, 100);
    }

    public void OnPlayerShrink(int newShrinkCount){
        CheckShrinks(newShrinkCount, 10000);
        CheckShrinks(newShrinkCount, 1000);
        CheckShrinks(newShrinkCount, 100);
    }

    /// <summary>
    /// Fires only when the count equals the target, for example exactly 1000, so the unlock is sent
    /// once on the call that reaches it, unlike the greater-or-equal tests used for medals and
    /// levels.
    /// </summary>
    void CheckExpands(int expands, int targetExpands){
        if(expands == targetExpands){
            iO.Social.SubmitAchievementProgress(string.Format("iO.achExpand{0}Times", targetExpands), 1f);
            switch(targetExpands){
                case 100:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Gw");
                }break;
                case 1000:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_HA");
                }break;
                case 10000:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_HQ");
                }break;
                default:
                break;
            }
        }
    }

    /// <summary>
    /// Mirrors CheckExpands for shrink counts, with ids formatted as "iO.achShrink{0}Times".
    /// </summary>
    void CheckShrinks(int shrinks, int targetShrinks){
        if(shrinks == targetShrinks){
            iO.Social.SubmitAchievementProgress(string.Format("iO.achShrink{0}Times", targetShrinks), 1f);
            switch(targetShrinks){
                case 100:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Hg");
                }break;
                case 1000:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_Hw");
                }break;
                case 10000:{
                    GooglePlayMaster.UnlockAchievement("YOUR_GPGS_ACHIEVEMENT_IA");
                }break;
                default:
                break;
            }
        }
    }

    /// <summary>
    /// Submits full progress for an id chosen by the caller; no GooglePlayMaster unlock is made for
    /// purchases.
    /// </summary>
    public void OnLevelPackBought(string achievementId){
        iO.Social.SubmitAchievementProgress(achievementId, 1f);
    }
}
