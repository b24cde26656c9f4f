/*
 * Drives the whole game through the Host's text commands and checks start-up, the title screen,
 * the main menu's wheel of items, and the music, language and credits settings. Results are read
 * from the shown screen lines, from objects found by name or type, and from the saved prefs.
 * Helpers wrap the command strings for stepping along the wheel and confirming. Restart shuts the
 * engine down and starts it again on the same temporary save, so a test can check what carries
 * over between runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The start, the title screen and the main menu with its settings, language and credits.</summary>
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Key of the PlayerPrefs entry that holds the music setting as 0, 1 or 2.
        /// </summary>
        private const string MuteKey = "settings-music-mute";

        /// <summary>Quits and starts again on the same save.</summary>
        private void Restart(params string[] commands)
        {
            // The test's temporary folders stay in place, so the new run sees the prefs saved so
            // far.
            Engine.Shutdown();
            Start(commands);
        }

        /// <summary>The main menu with a pad attached.</summary>
        private void StartAtMainMenu() { Start("device Pad", "wait 12", "press Return", "wait 1"); }

        /// <summary>
        /// A full push right and then a release count as one step forward; Previous does the same
        /// to the left.
        /// </summary>
        private void Next() { Do("pad Direction 1 0", "pad Direction 0 0", "wait 0.5"); }

        private void Previous() { Do("pad Direction -1 0", "pad Direction 0 0", "wait 0.5"); }

        private void Confirm() { Do("press Return", "wait 0.5"); }

        /// <summary>The shown lines that start with the prefix, the prefix removed.</summary>
        private List<string> Shown(string prefix)
        {
            // Splitting on \n and trimming \r handles either line ending; for example, "label
            // Label: Play" with the prefix "label Label: " gives "Play".
            return Screen().Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length).TrimEnd('\r')).ToList();
        }

        /// <summary>The text in the middle of the shown wheel menu.</summary>
        private string WheelLabel() { return Shown("label Label: ").Single(); }

        /// <summary>
        /// A menu counts as showing when an object with that name can be found.
        /// </summary>
        private static bool Showing(string menuObject) { return GameObject.Find(menuObject) != null; }

        // ---- 1 start ----

        [Fact]
        public void StartupKeepsTheScreenAwakeAndTheLoaderShowsEachSplashThenLoadingThenTheTitleScreen()
        {
            Start("frames 1");
            Assert.Equal(SleepTimeout.NeverSleep, UnityEngine.Screen.sleepTimeout);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal("Loader", SceneManager.GetActiveScene().name);
            // The timeline checked below: nothing is shown up to 1 s, the company splash appears
            // by 2.5 s, the engine splash by 4.5 s, the loading text by 6.5 s and the main scene
            // by 7.5 s.
            Do("wait 1");
            Assert.Empty(Shown("texture Splash Texture: "));
            Assert.Empty(Shown("label Loading Label: "));

            Do("wait 1.5");
            Assert.Equal(new[] { "splash_company" }, Shown("texture Splash Texture: "));
            Assert.Equal(Color.black, GameObject.Find("Splash Camera").GetComponent<Camera>().backgroundColor);
            Do("wait 2");
            Assert.Equal(new[] { "splash_engine" }, Shown("texture Splash Texture: "));

            Do("wait 2");
            Assert.Empty(Shown("texture Splash Texture: "));
            Assert.Equal(new[] { "Loading..." }, Shown("label Loading Label: "));
            Assert.Equal("Loader", SceneManager.GetActiveScene().name);

            Do("wait 1");
            Assert.Equal("main", SceneManager.GetActiveScene().name);
            Assert.True(Showing("Title Menu"));
            // WheelLabel uses Single, so the test also fails if no wheel label or more than one is
            // on screen.
            Assert.Equal("Start", WheelLabel());
            Assert.Empty(Shown("label Loading Label: "));
        }

        // ---- 2 title screen ----

        [Fact]
        public void TheTitleInstructionFollowsTheDeviceInUse()
        {
            Start("wait 8");
            Assert.Equal("Start", WheelLabel());
            // The screen output shows the newline as a backslash followed by n, while the label's
            // own text holds a real newline, as the later check of consoleInstruction shows.
            Assert.Equal(new[] { "Press A to start\\nPress B to quit" }, Shown("label Instruction: "));

            TitleMenu title = UnityEngine.Object.FindObjectOfType<TitleMenu>();
            Do("device Touch", "wait 0.5");
            // Touch and keyboard input clear the instruction, and only the pad shows it.
            Assert.Equal("", title.consoleInstruction.text);
            Do("device Pad", "wait 0.5");
            Assert.Equal("Press A to start\nPress B to quit", title.consoleInstruction.text);
            Do("device Keyboard", "wait 0.5");
            Assert.Equal("", title.consoleInstruction.text);
            Assert.Empty(Shown("label Instruction: "));
        }

        [Fact]
        public void ConfirmOpensTheMainMenuAndCancelQuitsOnlyAfterTheInputDelay()
        {
            // Both presses fall inside the title's input delay at eight seconds, so neither opens
            // the menu nor quits.
            Start("device Pad", "wait 8", "press Return", "press Escape", "wait 1");
            Assert.True(Showing("Title Menu"));
            Assert.False(Showing("Main Menu"));
            Assert.False(Engine.QuitRequested);

            // By about twelve seconds the delay is over, and the pad's Action1 confirms just as
            // Return does.
            Do("wait 3", "pad Action1 1", "pad Action1 0", "wait 1");
            Assert.False(Showing("Title Menu"));
            Assert.True(Showing("Main Menu"));
            Assert.Equal("Play", WheelLabel());

            // Escape in the main menu goes back to the title; there it quits.
            Do("press Escape", "wait 1");
            Assert.True(Showing("Title Menu"));
            Assert.False(Showing("Main Menu"));
            Assert.False(Engine.QuitRequested);
            Do("press Escape");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void FirstRunPicksTheDeviceLanguageWhenSupportedElseEnglish()
        {
            // The UI culture belongs to the whole process, so the finally block restores it even
            // when an assertion fails.
            CultureInfo saved = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("sv-SE");
                Start("wait 8");
                Assert.Equal("sv", PlayerPrefs.GetString("SystemLanguage"));
                Assert.Equal(new[] { "Tryck A för att starta\\nTryck B för att avsluta" }, Shown("label Instruction: "));

                Engine.Shutdown();
                // Deleting the prefs makes the second start a first run again, so the language is
                // chosen afresh.
                PlayerPrefs.DeleteAll();
                CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
                Start("wait 8");
            }
            finally { CultureInfo.CurrentUICulture = saved; }
            // French is not among the supported languages, so English is saved.
            Assert.Equal("en", PlayerPrefs.GetString("SystemLanguage"));
            Assert.Equal(new[] { "Press A to start\\nPress B to quit" }, Shown("label Instruction: "));
        }

        // ---- 3 main menu ----

        [Fact]
        public void SevenItemsAreWalkedByNextAndPreviousWithTheirLocalizedLabels()
        {
            StartAtMainMenu();
            Assert.Equal(new[] { "play_icon", "sound_icon", "icon_language", "credits_icon", "icon_achievements", "icon_resettimes", "controls_icon" }, Shown("sprite Image: "));
            Assert.Equal(new[] { "active_graphic" }.Concat(Enumerable.Repeat("optional_graphic", 6)), Shown("sprite Background: "));
            Assert.Equal("Play", WheelLabel());
            List<string> forward = new List<string>();
            for (int i = 0; i < 7; i++)
            {
                Next();
                forward.Add(WheelLabel());
            }
            // Seven steps forward pass each item once and come back to Play, which is selection 0.
            Assert.Equal(new[] { "Music On", "English", "Credits", "Achievements", "Leaderboards", "Controls", "Play" }, forward);
            Assert.Equal(0, UnityEngine.Object.FindObjectOfType<MainMenu>().Selection);

            Previous();
            Assert.Equal("Controls", WheelLabel());
            // One step back from 0 wraps to the last index, 6, and the active background moves to
            // that item.
            Assert.Equal(6, UnityEngine.Object.FindObjectOfType<MainMenu>().Selection);
            Assert.Equal("active_graphic", Shown("sprite Background: ")[6]);
            Previous();
            Assert.Equal("Leaderboards", WheelLabel());
        }

        [Fact]
        public void LeaderboardsAndAchievementsOpenGooglePlayAndControlsShowsTheSplash()
        {
            StartAtMainMenu();
            Previous();
            Previous();
            Assert.Equal("Leaderboards", WheelLabel());
            Confirm();
            Assert.Contains("PlayGames: ShowLeaderboardUI", Log.ToString());
            Previous();
            Assert.Equal("Achievements", WheelLabel());
            Confirm();
            Assert.Contains("PlayGames: ShowAchievementsUI", Log.ToString());
            Assert.True(Showing("Main Menu"));

            Next();
            Next();
            Assert.Equal("Controls", WheelLabel());
            Confirm();
            Assert.False(Showing("Main Menu"));
            Assert.Equal(new[] { "controls_splash_en" }, Shown("texture Splash Texture: "));
            Do("device Keyboard", "wait 0.5");
            Assert.Equal(new[] { "controls_splash_touch_en" }, Shown("texture Splash Texture: "));
            Do("device Pad", "pad Action3 1", "wait 0.5", "pad Action3 0", "wait 0.5");
            Assert.Equal(new[] { "controls_splash_en" }, Shown("texture Splash Texture: "));

            Do("press Escape", "wait 1");
            Assert.False(Showing("Splash Menu"));
            Assert.True(Showing("Main Menu"));
            Assert.Equal("Controls", WheelLabel());

            // The touch back button goes back to the main menu's track.
            Confirm();
            // A level theme is started here, so that the back button's switch to the title theme
            // can be seen.
            MusicManager.Instance.Play(AudioClip.Create("level theme", 60f));
            Do("device Touch", "wait 0.5", "click Back Button", "wait 1");
            Assert.True(Showing("Main Menu"));
            Assert.Equal("SM_Title_theme", MusicManager.Instance.currentTrack);
            Assert.DoesNotContain("couldn't be called", Log.ToString());
        }

        // ---- 4 music setting ----

        [Fact]
        public void TheMusicItemCyclesTheThreeSettingsAndSavesThem()
        {
            StartAtMainMenu();
            Next();
            Assert.Equal("Music On", WheelLabel());
            Assert.Equal("sound_icon", Shown("sprite Image: ")[1]);
            AudioSource[] sources = MusicManager.Instance.GetComponents<AudioSource>();
            Assert.Contains(sources, s => s.isPlaying);

            string[] labels = { "Effects Only", "Sound Off", "Music On" };
            string[] icons = { "sound_icon_sfx", "sound_icon_mute", "sound_icon" };
            float[] volumes = { 1f, 0f, 1f };
            bool[] playing = { false, false, true };
            for (int i = 0; i < 3; i++)
            {
                Confirm();
                // Each confirm steps the setting 0 → 1 → 2 → 0. When i = 0 the setting is 1
                // (Effects Only, volume 1, music stopped), when i = 1 it is 2 (Sound Off, volume
                // 0), and when i = 2 it is 0 (Music On, playing again).
                int mute = (i + 1) % 3;
                Assert.Equal(mute, MusicManager.Instance.Mute);
                Assert.Equal(mute, PlayerPrefs.GetInt(MuteKey, -1));
                Assert.Equal(labels[i], WheelLabel());
                Assert.Equal(icons[i], Shown("sprite Image: ")[1]);
                Assert.Equal(volumes[i], AudioListener.volume);
                Assert.Equal(playing[i], sources.Any(s => s.isPlaying));
            }

            // The next start applies the setting as saved.
            Confirm();
            // The confirm just before this stepped the setting from 0 to 1 (Effects Only), which
            // the restart must bring back. The twelve-second wait is past the title's input delay,
            // which still blocks a press at eight seconds.
            Restart("device Pad", "wait 12", "press Return", "wait 1");
            Next();
            Assert.Equal("Effects Only", WheelLabel());
            Assert.DoesNotContain(MusicManager.Instance.GetComponents<AudioSource>(), s => s.isPlaying);

            // In a level the playlist takes over: the title theme fades out, and a second before
            // each track ends the next one fades in over it.
            Confirm();
            // Together with the confirm before it, this takes the setting from 1 to 2 to 0, back
            // to Music On, so the level music can be heard. Previous then lands on Play.
            Confirm();
            Previous();
            Do("press Return", "wait 1", "press Return", "wait 1", "press Return", "wait 1", "press Escape", "wait 2");
            sources = MusicManager.Instance.GetComponents<AudioSource>();
            // Once the title theme has faded out, only the playing track has a volume above zero.
            AudioSource track = sources.Single(s => s.volume > 0f);
            Assert.StartsWith("SM_Level_theme_", track.clip.name);
            // Waiting for the clip's full length goes past the point, one second before the end,
            // where the next track fades in.
            Do("wait " + track.clip.length);
            AudioSource next = sources.Single(s => s.volume > 0f);
            Assert.StartsWith("SM_Level_theme_", next.clip.name);
            Assert.NotEqual(track.clip, next.clip);
            Assert.True(next.isPlaying);
        }

        // ---- 5 language ----

        [Fact]
        public void TheLanguageItemCyclesLanguagesAndTheChoiceIsRestoredAtTheNextStart()
        {
            StartAtMainMenu();
            Next();
            Next();
            Assert.Equal("English", WheelLabel());

            // Languages go in file order (en, sv) from the loaded one.
            Confirm();
            Assert.Equal("Svenska", WheelLabel());
            Assert.Equal("sv", SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            // From the language item, Next reaches Credits and two steps back reach the music
            // item; every label is now in Swedish.
            Next();
            Assert.Equal("Medverkande", WheelLabel());
            Previous();
            Previous();
            Assert.Equal("Musik på", WheelLabel());
            Confirm();
            Assert.Equal("Bara effekter", WheelLabel());

            // A further press goes on to the other language.
            Next();
            // Next moves to the language item, and with two languages each confirm switches
            // between them.
            Confirm();
            Assert.Equal("English", WheelLabel());
            Confirm();
            Assert.Equal("Svenska", WheelLabel());
            // A second KeyParser, as when its scene loads again, goes without a fault; so does a
            // LocalizeWidget on a widget that is no label.
            new GameObject("KeyParser Again").AddComponent<KeyParser>();
            Make<LocalizeWidget>(w => w.stringKey = Key.Controls);
            Do("frames 1");
            Assert.DoesNotContain("Exception:", Log.ToString());

            // Each localisation component of the scene follows: the controls splash's heading
            // (LocalizeWidget), the level packs' heading (LocalizedText), the first level's sign
            // (Localizer) and the main menu's StringLocalizer.
            Assert.Equal("Kontroller", UnityEngine.Object.FindObjectOfType<StringLocalizer>().TranslateString("Controls"));
            // Three steps back from the language item go from index 2 through 1 and 0 and wrap to
            // 6, which is Controls.
            Previous();
            Previous();
            Previous();
            Confirm();
            Assert.Equal(new[] { "Kontroller" }, Shown("label ControlsInstructionText: "));
            Do("press Escape", "wait 1");
            // After the controls splash the wheel is back on Controls, so Next wraps to Play (6 →
            // 0). The first confirm opens the level packs and the second opens the first level.
            Next();
            Confirm();
            Assert.Equal(new[] { "Banor" }, Shown("text Levels Heading: "));
            Confirm();
            Assert.Equal(new[] { "Kontroller" }, Shown("text Controls Sign: "));

            // Back on the title, its instruction is in the new language.
            Do("press Escape", "wait 1", "press Escape", "wait 1", "press Escape", "wait 1", "press Escape", "wait 1");
            Assert.Equal(new[] { "Tryck A för att starta\\nTryck B för att avsluta" }, Shown("label Instruction: "));

            Restart("device Pad", "wait 12");
            // The chosen language is saved under this key, which is separate from the
            // SystemLanguage key written on the first run.
            Assert.Equal("sv", PlayerPrefs.GetString("Language"));
            Assert.Equal(new[] { "Tryck A för att starta\\nTryck B för att avsluta" }, Shown("label Instruction: "));
            Do("press Return", "wait 1");
            Assert.Equal("Spela", WheelLabel());
        }

        // ---- 6 credits ----

        [Fact]
        public void CreditsShowTheCreditsTextAndBackReturns()
        {
            // The expected text is read from the credits file copied next to the test binaries.
            string credits = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization", "credits.txt"));
            StartAtMainMenu();
            Next();
            Next();
            Next();
            Assert.Equal("Credits", WheelLabel());
            Confirm();
            Assert.False(Showing("Main Menu"));
            Assert.Equal(credits, UnityEngine.Object.FindObjectOfType<InfoMenu>().infoLabel.text);
            Assert.Contains("label Credits Label: Credits\\n", Screen());

            // Next scrolls the text up, previous back down; the menu opens at the top again.
            Transform panel = UnityEngine.Object.FindObjectOfType<InfoMenu>().panel.transform;
            Next();
            Next();
            // Each Next scrolls the panel up by 50: two steps give 100, and one Previous brings it
            // back to 50.
            Assert.Equal(100f, panel.localPosition.y, 3);
            Previous();
            Assert.Equal(50f, panel.localPosition.y, 3);

            Do("press Escape", "wait 1");
            Assert.False(Showing("Info Menu"));
            Assert.Equal("Credits", WheelLabel());

            Confirm();
            Assert.True(Showing("Info Menu"));
            Assert.Equal(0f, panel.localPosition.y);
            // The on-screen back button closes the credits in the same way Escape does.
            Do("click Back Button", "wait 1");
            Assert.False(Showing("Info Menu"));
            Assert.True(Showing("Main Menu"));
            Assert.Equal("Credits", WheelLabel());
        }
    }
}
