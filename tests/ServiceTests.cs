/*
 * Drives the game through the harness's scripted runs and checks what it saves, reports and draws:
 * per-level progress, achievement and leaderboard log lines, cloud-save merging, the meshes built
 * from level paths, debug overlays and menus nothing in the game opens. Start begins a run with a
 * script and Do continues it, and the helpers read back the rendered Screen() and the captured Log
 * line by line. Level lookups go through LevelManager.Instance, so they come after a first Start.
 * Several tests set progress in memory and then call Start again, because the achievement counts
 * are taken when the game starts. Engine.Shutdown ends a run so save files on disk can be edited
 * before the next Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Saved progress, achievements, social services, cloud save, geometry, settings and debug
    /// overlays, and the screens nothing in the game opens.</summary>
    public class ServiceTests : GameTest
    {
        // From the start to the tutorial pack's level select, into its first level ("Rolling"), to its end.
        static readonly string[] ToLevelSelect = { "wait 12", "press Return", "wait 1", "press Return", "wait 1", "press Return", "wait 1" };
        /// <summary>
        /// Return opens the first level and Escape is pressed after it; the two-second wait lets
        /// the level settle before input.
        /// </summary>
        static readonly string[] IntoFirstLevel = { "press Return", "wait 1", "press Escape", "wait 2" };
        /// <summary>
        /// Switches input to the gamepad, holds the right trigger for one second, releases it, then
        /// reports a contact with End. The best times later asserted between 0.5 and 2 seconds come
        /// from this one-second roll.
        /// </summary>
        static readonly string[] RollToTheEnd = { "device Gamepad", "pad RightTrigger 1", "wait 1", "pad RightTrigger 0", "contact End", "wait 2" };

        /// <summary>
        /// The order matters: Start must come first, and the run ends at the close of Rolling with
        /// its progress recorded.
        /// </summary>
        void PlayFirstLevel()
        {
            Start(ToLevelSelect);
            Do(IntoFirstLevel);
            Do(RollToTheEnd);
        }

        /// <summary>
        /// Collection 0 is the tutorial pack, so Level(0, 0) is Rolling and Level(0, 1) is Growing.
        /// It needs LevelManager.Instance, which exists only after a Start.
        /// </summary>
        static LevelInfo Level(int collection, int index) { return LevelManager.Instance.GetLevelCollection(collection)[index]; }

        /// <summary>Every level after the tutorials, in the order the game lists them.</summary>
        static List<LevelInfo> LevelsAfterTheTutorials()
        {
            LevelManager lm = LevelManager.Instance;
            // The range starts at 1 and has count minus one entries, which skips collection 0;
            // with nine collections it yields 1 to 8. SelectMany keeps the collections' order and
            // each collection's level order.
            return Enumerable.Range(1, lm.GetLevelCollectionCount() - 1).SelectMany(i => lm.GetLevelCollection(i).levels).ToList();
        }

        /// <summary>A screen under the UI root, active or not.</summary>
        static T InUi<T>() where T : Component
        {
            // Passing true to GetComponentsInChildren includes inactive children, which is how
            // screens that are not open are found. First throws if no UI Root holds a T.
            return UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == "UI Root")
                .SelectMany(g => g.GetComponentsInChildren<T>(true)).First();
        }

        /// <summary>The cloud's copy of the save, under the name the game gives it.</summary>
        string CloudFile
        {
            // Reads SteamCloud's private static SAVE_FILE_NAME by reflection, passing null because
            // the field is static, so the test writes the file the game itself reads under
            // Dir/cloud.
            get { return Path.Combine(Dir, "cloud", (string)typeof(SteamCloud).GetField("SAVE_FILE_NAME", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)); }
        }

        /// <summary>
        /// A line counts only as a whole match, so a prefix or a substring of a shown line does not
        /// count.
        /// </summary>
        bool Shows(string line) { return Screen().Split('\n').Contains(line); }

        /// <summary>The shown lines that start with the prefix, the prefix removed.</summary>
        List<string> Shown(string prefix)
        {
            // For prefix "gui FPS: ", a shown line "gui FPS: 60" yields "60"; lines without the
            // prefix are dropped.
            return Screen().Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)).ToList();
        }

        /// <summary>
        /// Each log line is trimmed of a trailing carriage return, so output written with CRLF
        /// endings still compares equal.
        /// </summary>
        bool Logged(string line) { return Log.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Contains(line); }

        /// <summary>
        /// Counts exact matches, which lets tests check that an achievement crossing its threshold
        /// several times is reported just once.
        /// </summary>
        int CountLogged(string line) { return Log.ToString().Split('\n').Count(l => l.TrimEnd('\r') == line); }

        /// <summary>
        /// Progress 1 is the value logged when an achievement is unlocked; partial progress logs
        /// its own number, as 0.5 does below.
        /// </summary>
        static string Reported(string id) { return "Submitting achievement progress 1 for achievement id: " + id; }

        /// <summary>
        /// The Google Play side logs a full unlock as progress 100 for the given id.
        /// </summary>
        static string GooglePlayUnlock(string id) { return "Social: ReportProgress " + id + " 100"; }

        // ---- 18 saved progress ----

        [Fact]
        public void ProgressIsSavedPerLevelSurvivesARestartAndIgnoresAnEditOutsideTheGame()
        {
            // One run through Rolling, then progress is read straight from the level objects.
            PlayFirstLevel();
            LevelInfo rolling = Level(0, 0);
            float best = rolling.BestTime;
            Assert.True(rolling.Played && rolling.Completed);
            // The range allows for the one-second roll plus the frames before the contact.
            Assert.InRange(best, 0.5f, 2f);
            Assert.Equal(LevelInfo.AwardType.Gold, rolling.Award);
            // Growing was never entered, so nothing may have leaked into the next level.
            Assert.False(Level(0, 1).Played || Level(0, 1).Completed);

            // A second Start must show the stored best time formatted to two decimals, for example
            // 1.23s, along with the gold medal.
            Start(ToLevelSelect);
            Assert.True(Shows(string.Format("label Caption: Best Time: {0:0.00}s", best)));
            Assert.True(Shows("sprite Award: medal_gold"));
            rolling = Level(0, 0);
            Assert.True(rolling.Played && rolling.Completed);
            Assert.Equal(best, rolling.BestTime);

            // Shutdown comes before the edit so that the next Start reads the changed file rather
            // than overwriting it.
            Engine.Shutdown();
            string prefs = Path.Combine(Dir, "prefs", "prefs.txt");
            // Swaps the stored award string for Rolling from Gold to Silver, leaving every other
            // key as saved.
            File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("level-Rolling-award\tsGold", "level-Rolling-award\tsSilver"));
            Start(ToLevelSelect);
            // The game does not take the edited Silver: it reports no award and shows no medal,
            // while the unedited best time is kept.
            Assert.Equal(LevelInfo.AwardType.None, Level(0, 0).Award);
            Assert.Equal(best, Level(0, 0).BestTime);
            Assert.DoesNotContain("sprite Award: medal_", Screen());
        }

        // ---- 20 achievements ----

        [Fact]
        public void AchievementsFollowProgressAndAreReportedToBothServices()
        {
            // The first Start only creates the managers; the progress set below is counted at the
            // second Start.
            Start("wait 12");
            LevelCollection tutorials = LevelManager.Instance.GetLevelCollection(0);
            // The loop starts at 1, so Rolling is left for the level play further down.
            for (int i = 1; i < tutorials.Length; i++)
                tutorials[i].Played = tutorials[i].Completed = true;
            // One gold, one silver and one Bronze-pack bronze, all outside the tutorials, give the
            // medal counts asserted at the end.
            Level(1, 0).Award = LevelInfo.AwardType.Gold;
            Level(1, 1).Award = LevelInfo.AwardType.Silver;
            LevelManager.Instance.levelCollections.Single(c => c.name == "Bonus").levels[0].Award = LevelInfo.AwardType.Bronze;
            // 99 grows are stored, so a single grow in the level reaches the 100-expansion
            // threshold.
            UnityEngine.PlayerPrefs.SetInt("growCounter", 99);

            // Clearing the log means only reports made by the next start are seen.
            Log.Clear();
            Start(ToLevelSelect);
            Assert.True(Logged(Reported("iO.achGetGold")));
            Assert.True(Logged(GooglePlayUnlock("YOUR_GPGS_ACHIEVEMENT_CQ")));

            Do(IntoFirstLevel);
            // Holding the right stick up for half a second makes one grow, taking the counter from
            // 99 to 100.
            Do("device Gamepad", "pad RightStickY 1", "wait 0.5", "pad RightStickY 0");
            Assert.True(Logged(Reported("iO.achExpand100Times")));
            Assert.True(Logged(GooglePlayUnlock("YOUR_GPGS_ACHIEVEMENT_Gw")));

            // A completed collection without a leaderboard (the downloaded one, held as content) is logged.
            LevelCollection bonus = LevelManager.Instance.levelCollections.Single(c => c.name == "Bonus");
            // Adding Bonus's ContentPack to content is what makes the game treat it as the
            // downloaded pack.
            LevelManager.Instance.content.Add(bonus.GetComponentInParent<ContentPack>());
            // Every Bonus level is completed in memory, so finishing Rolling next completes that
            // set as well.
            foreach (LevelInfo level in bonus.levels)
                level.Played = level.Completed = true;
            Do(RollToTheEnd);
            // The missing leaderboard is logged as an error, and the run must go on without any
            // exception.
            Assert.True(Logged("Error: [Error] No leaderboard availible for the current level set!"));
            Assert.DoesNotContain("Exception", Log.ToString());
            Assert.True(Logged(Reported("iO.achCompleteTrial")));
            Assert.True(Logged(GooglePlayUnlock("YOUR_GPGS_ACHIEVEMENT_AA")));
            PlayerStats stats = PlayerStats.Instance;
            Assert.Equal(4, stats.GetAchievement(AchievementKey.completeTrials).Value);
            Assert.True(stats.GetAchievement(AchievementKey.totalGoldMedals1).completed);
            // Medals count outside the tutorials, the downloaded pack's too: silver or better for
            // the silver medals, any for the bronze ones.
            Assert.Equal(1, stats.GetAchievement(AchievementKey.totalGoldMedals10).Value);
            Assert.Equal(2, stats.GetAchievement(AchievementKey.totalSilverMedals150).Value);
            Assert.Equal(3, stats.GetAchievement(AchievementKey.totalBronzeMedals150).Value);
            // The 99 stored grows plus the one made in the level.
            Assert.Equal(100, stats.GetAchievement(AchievementKey.timesExpanded1000).Value);

            // Giving the main pack an achievement id and then unlocking it reports that id.
            ContentPack full = LevelManager.Instance.mainContent;
            full.achievementId = "iO.achFullGame";
            LevelManager.Instance.SetContentPackLockedState(full.name, false);
            Assert.True(Logged(Reported("iO.achFullGame")));
        }

        [Fact]
        public void LevelsPlayedAchievementIsReported()
        {
            Start("wait 12");
            // Exactly ten non-tutorial levels are completed, which meets the ten-level threshold
            // at the next start.
            foreach (LevelInfo level in LevelsAfterTheTutorials().Take(10))
                level.Played = level.Completed = true;
            Log.Clear();
            Start(ToLevelSelect);
            Assert.True(Logged(Reported("iO.achPlay10Levels")));

            // A completed level checks the count again.
            foreach (LevelInfo level in LevelsAfterTheTutorials().Skip(10).Take(15))
                level.Played = level.Completed = true;
            Do(IntoFirstLevel);
            // Entering a level alone does not report the 25-level achievement; finishing Rolling
            // does.
            Assert.False(Logged(Reported("iO.achPlay25Levels")));
            Do(RollToTheEnd);
            Assert.True(Logged(Reported("iO.achPlay25Levels")));
        }

        [Fact]
        public void MedalAndGrowShrinkAchievementsUnlockAtTheirThresholds()
        {
            Start("wait 12");
            AchievementManager manager = AchievementManager.GetInstance();
            Log.Clear();
            // Each threshold is passed more than once: 100 and 101 both meet the 100 mark, yet the
            // report is made a single time.
            foreach (int count in new[] { 99, 100, 101 })
            {
                manager.OnPlayerGrow(count);
                manager.OnPlayerShrink(count);
            }
            // Only grow reaches 1000, so the 1000-expansion achievement is reported and the
            // 1000-shrink one is not.
            manager.OnPlayerGrow(1000);
            Assert.Equal(1, CountLogged(Reported("iO.achExpand100Times")));
            Assert.Equal(1, CountLogged(Reported("iO.achShrink100Times")));
            Assert.Equal(1, CountLogged(GooglePlayUnlock("YOUR_GPGS_ACHIEVEMENT_Hg")));
            Assert.Equal(1, CountLogged(Reported("iO.achExpand1000Times")));
            Assert.Equal(0, CountLogged(Reported("iO.achShrink1000Times")));

            // Medals are counted at start; the tutorials' medals do not count.
            Level(0, 0).Award = LevelInfo.AwardType.Gold;
            List<LevelInfo> levels = LevelsAfterTheTutorials();
            // Indices 0 to 8 get gold and 9 to 23 bronze: 9 golds and 24 medals in all, one short
            // of both the ten-gold and the 25-medal marks.
            for (int i = 0; i < 24; i++)
                levels[i].Award = i < 9 ? LevelInfo.AwardType.Gold : LevelInfo.AwardType.Bronze;
            Log.Clear();
            Start("wait 12");
            Assert.True(Logged(Reported("iO.achGetGold")));
            Assert.True(Logged(Reported("iO.ach10BronzeMedals")));
            Assert.False(Logged(Reported("iO.ach10Gold")));
            Assert.False(Logged(Reported("iO.ach25Medals")));

            // The 25th medal is a gold, which brings both counts up to their thresholds at once.
            levels[24].Award = LevelInfo.AwardType.Gold;
            Log.Clear();
            Start("wait 12");
            Assert.True(Logged(Reported("iO.ach10Gold")));
            Assert.True(Logged(Reported("iO.ach25Medals")));
            Assert.True(Logged(GooglePlayUnlock("YOUR_GPGS_ACHIEVEMENT_Ew")));
            Assert.False(Logged(Reported("iO.ach50Medals")));

            // 150 gold medals; a medal on each of a DLC set's 25 levels.
            foreach (LevelInfo level in levels.Take(150)) level.Award = LevelInfo.AwardType.Gold;
            foreach (LevelInfo level in LevelManager.Instance.GetLevelCollection(8).levels) level.Award = LevelInfo.AwardType.Bronze;
            Log.Clear();
            Start("wait 12");
            Assert.True(Logged(Reported("iO.ach150GoldMedals")));
            // A bronze on every level of the set is enough for one set achievement but not for the
            // other.
            Assert.True(Logged(Reported("iO.achIncrediballSet")));
            Assert.False(Logged(Reported("iO.achImpeccaballSet")));
        }

        // ---- 21 leaderboards and social ----

        [Fact]
        public void SocialServicesSignInAndTakeScoresAndProgress()
        {
            PlayFirstLevel();
            // Without a platform implementation, Social logs this line and initialization does
            // nothing.
            Assert.True(Logged("No social implementation for this platform. Initialize does nothing!"));
            float best = Level(0, 0).BestTime;
            Assert.InRange(best, 0.5f, 2f);
            // The score is sent in hundredths, truncated by the cast: a best time of 1.234 seconds
            // submits 123.
            Assert.True(Logged(string.Format("Submitting score: {0} to leaderboard: iO.level1", (long)(best * 100d))));
            // Play Games takes thousandths, rounded: 1.234 seconds becomes 1234.
            Assert.True(Logged(string.Format("PlayGames: ReportScore {0} to ", (long)Mathf.Round(best * 1000))));

            Log.Clear();
            // Leaderboard 8 is logged as LEADERBOARD_ID_8, with the time passed through unchanged.
            GooglePlayMaster.PostTimeToLeaderboard(8, 12345);
            GooglePlayMaster.IncrementAchievementOnce("YOUR_GPGS_ACHIEVEMENT_AA");
            iO.Social.SubmitAchievementProgress("iO.achGetGold", 0.5f);
            Assert.True(Logged("PlayGames: ReportScore 12345 to LEADERBOARD_ID_8"));
            Assert.True(Logged("PlayGames: IncrementAchievement YOUR_GPGS_ACHIEVEMENT_AA by 1"));
            Assert.True(Logged("Submitting achievement progress 0.5 for achievement id: iO.achGetGold"));

            // Game Center is the implementation on iOS only: on this platform there is none, and a
            // fresh copy of the game started as an iPhone player creates Social_iOS.
            FieldInfo impl = typeof(iO.Social).GetField("socialImpl", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Null(impl.GetValue(null));
            // A collectible context loads separate copies of the game's assemblies with their own
            // static state, so this platform's static fields stay untouched.
            AssemblyLoadContext iPhone = new AssemblyLoadContext("iPhone", true);
            try
            {
                string bin = Path.GetDirectoryName(typeof(iO.Social).Assembly.Location);
                Assembly stubs = iPhone.LoadFromAssemblyPath(Path.Combine(bin, "Stubs.dll"));
                Assembly game = iPhone.LoadFromAssemblyPath(Path.Combine(bin, "Game.dll"));
                Type application = stubs.GetType("UnityEngine.Application");
                // The platform is set on the new copy of the stubs before the new game copy's
                // iO.Social is touched, because reading its static field is what runs that type's
                // static initialization.
                application.GetField("platform").SetValue(null, Enum.Parse(stubs.GetType("UnityEngine.RuntimePlatform"), "IPhonePlayer"));
                object created = game.GetType("iO.Social").GetField("socialImpl", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.Equal("iO.Social_iOS", created.GetType().FullName);
            }
            finally
            {
                // Unloading in finally releases the context even when an assertion fails.
                iPhone.Unload();
            }
        }

        // ---- 22 cloud save ----

        [Fact]
        public void CloudSaveIsMergedAtStartAndWrittenWithTheLocalSaveAfterALevel()
        {
            // Creates the cloud folder so the write below can succeed.
            Directory.CreateDirectory(Path.GetDirectoryName(CloudFile));
            // A save line reads number_name_played_completed_award_time; this one gives Growing a
            // silver at 9.5 seconds.
            File.WriteAllText(CloudFile, "2_Growing_True_True_Silver_9.5\n");
            PlayFirstLevel();
            // At start the game merges the cloud line into local progress it never earned.
            LevelInfo growing = Level(0, 1);
            Assert.True(growing.Played && growing.Completed);
            Assert.Equal(LevelInfo.AwardType.Silver, growing.Award);
            Assert.Equal(9.5f, growing.BestTime);

            string cloud = File.ReadAllText(CloudFile);
            // ReadFromText(false) must give back the same text that was written to the cloud file.
            Assert.Equal(cloud, SteamCloud.GetInstance().ReadFromText(false));
            string[] lines = cloud.Split('\n');
            Assert.Contains("1_Rolling_True_True_Gold_" + Level(0, 0).BestTime, lines);
            Assert.Contains("2_Growing_True_True_Silver_9.5", lines);
            // Levels never played are still written, as False, False, None and 0.
            Assert.Contains("4_Braking_False_False_None_0", lines);

            // At the next start a level only the cloud completed is taken, and a better cloud time wins.
            Engine.Shutdown();
            // Braking is completed only in the cloud, and Rolling's cloud time is lowered to 0.8,
            // which beats the local time.
            File.WriteAllText(CloudFile, cloud.Replace("4_Braking_False_False_None_0", "4_Braking_True_True_Bronze_20")
                .Replace("1_Rolling_True_True_Gold_" + Level(0, 0).BestTime, "1_Rolling_True_True_Gold_0.8"));
            Start("wait 12");
            LevelInfo braking = Level(0, 3);
            Assert.True(braking.Played && braking.Completed);
            Assert.Equal(LevelInfo.AwardType.Bronze, braking.Award);
            Assert.Equal(20f, braking.BestTime);
            Assert.Equal(LevelInfo.AwardType.Gold, Level(0, 0).Award);
            Assert.Equal(0.8f, Level(0, 0).BestTime);
        }

        [Fact]
        public void ApplySaveCopiesOrMergesTheSavesLineByLine()
        {
            Start("wait 12");
            SteamCloud cloud = SteamCloud.GetInstance();
            // Every main-pack level in collection order, so the indices of l pick fixed levels.
            LevelInfo[] l = LevelManager.Instance.mainContent.levelcollections.SelectMany(c => c.levels).ToArray();
            // Builds a line in the save format; the bools print as True and False, and 4f prints
            // as 4.
            Func<LevelInfo, bool, bool, string, float, string> line = (level, played, completed, award, time) =>
                level.number + "_" + level.name + "_" + played + "_" + completed + "_" + award + "_" + time + "\n";

            // No local save: the cloud's lines are copied.
            cloud.applySave(false, null, line(l[0], true, true, "Gold", 4f) + line(l[1], true, true, "Gold", 8f));
            Assert.True(l[0].Played && l[0].Completed);
            Assert.Equal(LevelInfo.AwardType.Gold, l[0].Award);
            Assert.Equal(4f, l[0].BestTime);

            // Equal saves: each line against the progress, the lower best time wins with its award.
            Log.Clear();
            // Traced: l[0] holds Gold at 4, the line says Silver at 6, and 4 is lower, so Gold and
            // 4 stay. l[1] holds Gold at 8 from the copy above, the line says Bronze at 2, and 2
            // is lower, so Bronze and 2 are taken.
            string same = line(l[0], true, true, "Silver", 6f) + line(l[1], true, true, "Bronze", 2f);
            cloud.applySave(true, same, same);
            Assert.True(Logged("Cloud: Equal files, all is well!"));
            Assert.Equal(LevelInfo.AwardType.Gold, l[0].Award);
            Assert.Equal(4f, l[0].BestTime);
            Assert.Equal(LevelInfo.AwardType.Bronze, l[1].Award);
            Assert.Equal(2f, l[1].BestTime);

            // Lines in one save only are applied; unplayed lines are skipped.
            cloud.applySave(true, line(l[2], true, true, "Bronze", 9f), line(l[3], true, false, "None", 7f) + line(l[4], false, true, "Gold", 1f));
            Assert.Equal(9f, l[2].BestTime);
            Assert.True(l[3].Played);
            Assert.False(l[3].Completed);
            Assert.False(l[4].Played || l[4].Completed);
            Assert.Equal(LevelInfo.AwardType.None, l[4].Award);

            // A level in both saves once each: the better line is applied, the cloud's here; a line not
            // completed, with no time, loses.
            cloud.applySave(true, line(l[5], true, true, "Silver", 7f) + line(l[9], true, false, "None", 0f),
                line(l[5], true, true, "Gold", 5f) + line(l[9], true, true, "Bronze", 20f));
            Assert.Equal(LevelInfo.AwardType.Gold, l[5].Award);
            Assert.Equal(5f, l[5].BestTime);
            Assert.True(l[9].Completed);
            Assert.Equal(20f, l[9].BestTime);

            // A level repeated in both saves: the later lines are compared, the lower best time wins.
            cloud.applySave(true,
                line(l[6], true, true, "Silver", 11f) + line(l[6], true, true, "Gold", 12.5f) + line(l[7], true, true, "Bronze", 9f) + line(l[7], true, true, "Silver", 12.5f),
                line(l[6], true, true, "Bronze", 8f) + line(l[6], true, true, "Silver", 10f) + line(l[7], true, true, "Bronze", 8f) + line(l[7], true, true, "Gold", 14f));
            Assert.Equal(LevelInfo.AwardType.Silver, l[6].Award);
            Assert.Equal(10f, l[6].BestTime);
            Assert.Equal(LevelInfo.AwardType.Silver, l[7].Award);
            Assert.Equal(12.5f, l[7].BestTime);

            // The local line matching the cloud's repeated line: both agree, nothing is written.
            cloud.applySave(true, line(l[8], true, true, "Gold", 3f), line(l[8], true, true, "Gold", 2f) + line(l[8], true, true, "Gold", 3f));
            Assert.False(l[8].Played);
        }

        // ---- 23 geometry ----

        static float DistanceToPath(Vector2 p, List<Vector2> path)
        {
            // Returns float.MaxValue for a path with fewer than two points.
            float best = float.MaxValue;
            for (int i = 0; i + 1 < path.Count; i++)
            {
                Vector2 a = path[i], ab = path[i + 1] - a;
                // Projects p onto segment ab and clamps t to [0, 1] so the endpoints are used
                // beyond the ends. For a at (0,0), b at (2,0) and p at (3,1), the dot product is 6
                // over a squared length of 4, giving t = 1.5, clamped to 1, so the distance is
                // about 1.414.
                float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
                best = Math.Min(best, (a + ab * t - p).magnitude);
            }
            return best;
        }

        /// <summary>
        /// Half of the absolute Util.Cross of two edge vectors, so the order in which the corners
        /// are wound does not change the result.
        /// </summary>
        static float TriangleArea(Vector3 a, Vector3 b, Vector3 c) { return Mathf.Abs(Util.Cross(b - a, c - a)) / 2f; }

        static float MeshArea(Mesh mesh)
        {
            float area = 0f;
            // Indices come in threes, and the areas add unsigned, so a mesh's total does not
            // depend on its triangles' winding.
            for (int i = 0; i < mesh.triangles.Length; i += 3)
                area += TriangleArea(mesh.vertices[mesh.triangles[i]], mesh.vertices[mesh.triangles[i + 1]], mesh.vertices[mesh.triangles[i + 2]]);
            return area;
        }

        [Fact]
        public void TutorialLevelPathsBecomeFilledShapesThickLinesCollidersAndGraphParticles()
        {
            Start(ToLevelSelect);
            Do(IntoFirstLevel);

            // The shape: its corners plus the Bezier samples of its two curved segments, filled exactly.
            Shape shape = GameObject.Find("Shape").GetComponent<Shape>();
            Mesh fill = shape.GetComponent<MeshFilter>().sharedMesh;
            Vector3[] ring = fill.vertices;
            // The ring holds every path corner plus two curve segments of bezierCurveResolution
            // samples each; four corners with resolution 10 give 24 vertices.
            Assert.Equal(shape.path.Length + 2 * shape.bezierCurveResolution, ring.Length);
            Assert.All(shape.path.points, p => Assert.Contains(p.Position, ring));
            // A filled ring of n vertices takes n − 2 triangles of three indices each: 24 vertices
            // give 66 indices.
            Assert.Equal((ring.Length - 2) * 3, fill.triangles.Length);
            float outline = 0f;
            // The shoelace sum over the closed ring, where the modulo joins the last vertex back
            // to the first. It equals the mesh area only when the triangles cover the outline
            // without overlap, which the next check relies on.
            for (int i = 0; i < ring.Length; i++)
                outline += Util.Cross(ring[i], ring[(i + 1) % ring.Length]) / 2f;
            Assert.Equal(Mathf.Abs(outline), MeshArea(fill), 3);
            Assert.True(MeshArea(fill) > 8f);
            Assert.Same(fill, shape.GetComponent<MeshCollider>().sharedMesh);

            // The line: a band of its width around the sampled path, and a collider of its depth.
            Line line = GameObject.Find("Line").GetComponent<Line>();
            List<Vector2> path = Line.BezierToSegmented(line.path, line.bezierCurveResolution);
            // The sampled line follows the same count rule as the shape's ring.
            Assert.Equal(line.path.Length + 2 * line.bezierCurveResolution, path.Count);
            Mesh band = line.GetComponent<MeshFilter>().sharedMesh;
            Assert.NotEmpty(band.triangles);
            // Every band vertex lies one lineWidth from the path, allowing 2% above, so the band
            // extends lineWidth on each side.
            Assert.All(band.vertices, v => Assert.InRange(DistanceToPath(v, path), line.lineWidth - 0.001f, line.lineWidth * 1.02f));
            float length = 0f;
            for (int i = 0; i + 1 < path.Count; i++)
                length += (path[i + 1] - path[i]).magnitude;
            // A band of width 2 × lineWidth along the path's length, within 5%, with corners
            // accounting for the slack.
            Assert.InRange(MeshArea(band), 0.95f * length * 2f * line.lineWidth, 1.05f * length * 2f * line.lineWidth);
            Mesh collider = line.GetComponent<MeshCollider>().sharedMesh;
            // The first half of the collider's vertices forms the back face at −depth/2, and the
            // second half copies their x and y at +depth/2.
            int front = collider.vertices.Length / 2;
            for (int i = 0; i < front; i++)
            {
                Assert.Equal(-line.lineDepth / 2f, collider.vertices[i].z);
                Assert.Equal(line.lineDepth / 2f, collider.vertices[i + front].z);
                Assert.Equal((Vector2)collider.vertices[i], (Vector2)collider.vertices[i + front]);
                Assert.InRange(DistanceToPath(collider.vertices[i], path), line.lineColliderWidth - 0.001f, line.lineColliderWidth * 1.02f);
            }
            // The line's particle object uses the very same band mesh.
            Assert.Same(band, GameObject.Find("Line Particles").GetComponent<MeshFilter>().sharedMesh);

            // The graph: particles on the line that run along it.
            ParticleSystem graph = GameObject.Find("Graph").GetComponent<ParticleSystem>();
            // Buffers of 20; GetParticles returns how many it filled, and only that many are
            // checked.
            ParticleSystem.Particle[] before = new ParticleSystem.Particle[20], after = new ParticleSystem.Particle[20];
            int count = graph.GetParticles(before);
            Do("wait 1");
            // The count must not change over the second, so index i refers to the same particle
            // before and after.
            Assert.Equal(count, graph.GetParticles(after));
            Assert.True(count >= 2);
            for (int i = 0; i < count; i++)
            {
                Assert.True(DistanceToPath(before[i].position, path) < 0.001f);
                Assert.True(DistanceToPath(after[i].position, path) < 0.001f);
                // Each particle stays on the path yet moves more than 0.1 along it.
                Assert.True((after[i].position - before[i].position).magnitude > 0.1f);
            }
        }

        // ---- 24 settings and debug overlays ----

        static string StopwatchShows()
        {
            // The stopwatch is the first GUI line beginning hh:mm:ss, which TimeSpan.Parse reads.
            return Engine.GuiLines.First(l => Regex.IsMatch(l, @"^\d\d:\d\d:\d\d"));
        }

        [Fact]
        public void SettingsAndReadoutOverlaysShowWhatTheEngineReports()
        {
            // Setting −1 first proves that the game itself set 60 during start.
            Application.targetFrameRate = -1;
            Start(ToLevelSelect);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(1, QualitySettings.vSyncCount);

            // On in the scene: the FPS label, the resolution, the stopwatch and the last log lines.
            Assert.Single(Shown("gui FPS: "));
            Assert.True(Shows("gui [Start]") && Shows("gui [Stop]") && Shows("gui [Reset]"));
            Assert.True(Shows("text Debug: 1280x720"));
            // The width is restored in finally so a failed check cannot leave later tests at 1024.
            int width = UnityEngine.Screen.width;
            try
            {
                UnityEngine.Screen.width = 1024;
                Do("frames 1");
                Assert.True(Shows("text Debug: 1024x720"));
            }
            finally
            {
                UnityEngine.Screen.width = width;
            }
            // Turns on drawDebug on the Settings object's SettingsManager, which adds the
            // loaded-level line.
            Scenes.Set(GameObject.Find("Settings").GetComponent<SettingsManager>(), "drawDebug", true);
            Do("frames 1");
            Assert.Contains(Engine.GuiLines, l => l.Contains("Loaded Level:\tmain"));

            Do("click Stop");
            // The stopwatch has been running since the scene began, so it shows more than a
            // second; after Stop it must not advance.
            TimeSpan stopped = TimeSpan.Parse(StopwatchShows());
            Assert.True(stopped.TotalSeconds > 1);
            Do("wait 1");
            Assert.Equal(stopped, TimeSpan.Parse(StopwatchShows()));
            // The extra frame redraws the overlay after Reset.
            Do("click Reset", "frames 1");
            Assert.Equal(TimeSpan.Zero, TimeSpan.Parse(StopwatchShows()));
            Do("click Start", "wait 0.5");
            // The range leaves room for the frames taken by the click and the wait.
            Assert.InRange(TimeSpan.Parse(StopwatchShows()).TotalSeconds, 0.45, 0.6);

            // Seven lines are logged, but the overlay keeps only the last five, so note 3 to note
            // 7 are shown.
            for (int i = 1; i <= 7; i++) Debug.Log("note " + i);
            Do("frames 1");
            // Log lines are shown as "… - message", and the text after the first " - " is the
            // message.
            string[] shown = Shown("gui ").Where(l => l.Contains(" - ")).Select(l => l.Substring(l.IndexOf(" - ") + 3)).ToArray();
            Assert.Equal(new[] { "note 3", "note 4", "note 5", "note 6", "note 7" }, shown);

            // The ball's body logs while a developer sets doLogging.
            Rigidbody body = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody>();
            LogAllRigidbodyInformation bodyLog = body.GetComponent<LogAllRigidbodyInformation>();
            Assert.True(bodyLog.enabled);
            bodyLog.doLogging = true;
            Log.Clear();
            // One dump per frame while doLogging is set: three frames give three dumps.
            Do("frames 3");
            bodyLog.doLogging = false;
            Assert.Equal(3, Regex.Matches(Log.ToString(), "Rigidbody Values:").Count);
            Assert.Contains("Constrnt: \t" + body.constraints, Log.ToString());
        }

        [Fact]
        public void TheDebuggersWipeSavedDataOnTilde()
        {
            Start(ToLevelSelect);
            Do(IntoFirstLevel);
            LevelInfo rolling = Level(0, 0);
            Assert.True(rolling.Played);

            // Both debuggers wipe on ~ (one as it goes down, one as it comes up); the next ~ only re-arms them.
            Assert.True(Shows("gui press ~ to delete playerprefs") && Shows("gui Press ~ to delete playerprefs"));
            // BackQuote is the tilde key; the first press wipes the saved data, which clears
            // Rolling's Played in memory.
            Do("press BackQuote");
            Assert.False(rolling.Played);
            Assert.True(Logged("Delete PlayerPrefs"));
            Assert.Contains("deleted playerprefs, press ~ to refresh\nrestart the game to see changes", Engine.GuiLines);
            Assert.True(Shows("gui Playerprefs deleted. Press ~ to refresh or restart the game to see results"));
            // Played is set again to show that the second press only re-arms the debuggers and
            // wipes nothing.
            rolling.Played = true;
            Do("press BackQuote");
            Assert.True(rolling.Played);
            Assert.True(Shows("gui press ~ to delete playerprefs") && Shows("gui Press ~ to delete playerprefs"));
        }

        // ---- screens nothing opens ----

        [Fact]
        public void AchievementScreenShowsProgressAndOpensTheResetScreen()
        {
            // Setting Award on throwaway LevelInfo objects named like real levels stores medals
            // before the start; the screen then shows First Blood completed.
            new LevelInfo { name = "Rolling" }.Award = LevelInfo.AwardType.Gold;
            new LevelInfo { name = "Downhill" }.Award = LevelInfo.AwardType.Gold;
            Start("wait 12", "press Return", "wait 1");
            AchievementMenu achievements = InUi<AchievementMenu>();
            ResetMenu reset = InUi<ResetMenu>();
            // Nothing opens the achievement screen, so the test hides the main menu and shows the
            // screen itself.
            NGUITools.SetActive(achievements.mainMenu.gameObject, false);
            NGUITools.SetActive(achievements.gameObject, true);
            Do("wait 1");
            // Entries are separated by one blank line in the names label and two in the states
            // label, so equal indices refer to the same achievement.
            string[] names = achievements.achievementInfoLabel.text.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] states = achievements.achievementCompleteLabel.text.Split(new[] { "\n\n\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(PlayerStats.Instance.achievements.Length, states.Length);
            int firstBlood = Array.FindIndex(names, n => n.StartsWith("[ffff00]First Blood[-]"));
            Assert.Equal("[22ff22]Completed[-]", states[firstBlood]);
            // Apart from First Blood, every achievement shows Locked.
            Assert.Equal(states.Length - 1, states.Count(s => s == "[22ff22]Locked[-]"));

            Do("click Back Button");
            Assert.True(achievements.mainMenu.gameObject.activeSelf);
            Assert.False(achievements.gameObject.activeSelf);
            NGUITools.SetActive(achievements.mainMenu.gameObject, false);
            NGUITools.SetActive(achievements.gameObject, true);
            // A on the achievement screen opens the reset screen and closes this one.
            Do("wait 1", "press A", "wait 1");
            Assert.True(reset.gameObject.activeSelf);
            Assert.False(achievements.gameObject.activeSelf);
            Assert.True(Shows("texture Reset Texture: reset_confirm"));
        }

        [Fact]
        public void ResetWipesTheSaveAfterTwoConfirmsAndItStaysWipedAfterTheRestart()
        {
            PlayFirstLevel();
            ResetMenu reset = InUi<ResetMenu>();
            // Shown directly because nothing opens the reset screen.
            NGUITools.SetActive(reset.gameObject, true);
            // The first Return only leads to the second confirmation, and the save is still
            // intact.
            Do("wait 1", "press Return", "wait 1");
            Assert.True(Shows("texture Reset Texture: reset_confirm_again"));
            Assert.True(Level(0, 0).Played);
            Do("press Return");
            Assert.True(Logged("Delete save"));
            // A fresh LevelInfo named Rolling reads the stored data, which has been cleared.
            Assert.False(new LevelInfo { name = "Rolling" }.Played);
            // After the reset the game returns to its start screen, and the progress stays
            // cleared.
            Do("wait 12");
            Assert.True(Shows("label Label: Start"));
            Assert.False(Level(0, 0).Played);
        }

        [Fact]
        public void ControlsSelectionLetsThePickedSchemeAloneDriveTheBall()
        {
            Start("wait 12", "press Return", "wait 1");
            ControlsSelectionMenu menu = InUi<ControlsSelectionMenu>();
            NGUITools.SetActive(menu.mainMenu.gameObject, false);
            NGUITools.SetActive(menu.gameObject, true);
            GameObject controlsLevel = LevelManager.Instance.currentLevelRoot;
            Do("wait 1");
            // The controls level root is the same object a second later, so the level was not
            // loaded twice.
            Assert.Same(controlsLevel, LevelManager.Instance.currentLevelRoot); // loaded once
            ControlScheme[] schemes = iO.InputManager.Instance.currentControlSchemes;
            // The active children of Items match the schemes one to one in order, which is why an
            // index into one picks the item for the other.
            List<GameObject> items = menu.transform.Find("Items").Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToList();
            Assert.Equal(schemes.Length, items.Count);
            Rigidbody ball = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody>();
            Assert.True(ball.transform.IsChildOf(LevelManager.Instance.currentLevelRoot.transform));

            int touchKeys = Array.FindIndex(schemes, s => s is TouchKeysControlScheme);
            // Clicking the touch-keys item enables that scheme alone, so the gamepad trigger
            // leaves the ball still.
            UICamera.Click(items[touchKeys]);
            Assert.Equal(new[] { schemes[touchKeys] }, schemes.Where(s => s.enabled));
            Assert.Equal("active_graphic", items[touchKeys].GetComponentInChildren<UISprite>().spriteName);
            Do("device Gamepad", "pad RightTrigger 1", "wait 0.5");
            Assert.Equal(0f, ball.angularVelocity.z);

            int standard = Array.FindIndex(schemes, s => s is StandardControlScheme);
            // With the standard scheme picked, the trigger still held from before spins the ball,
            // its z angular velocity below −1.
            UICamera.Click(items[standard]);
            Do("wait 0.5");
            Assert.Equal(new[] { schemes[standard] }, schemes.Where(s => s.enabled));
            Assert.True(ball.angularVelocity.z < -1f);

            // Releasing the trigger and pressing Escape returns to the main menu.
            Do("pad RightTrigger 0", "press Escape", "wait 1");
            Assert.True(menu.mainMenu.gameObject.activeSelf);
            Assert.False(menu.gameObject.activeSelf);
        }
    }
}
